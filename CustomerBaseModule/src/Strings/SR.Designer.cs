using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace CustomerBaseModule.Strings;

[DebuggerNonUserCode, GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
public class SR
{
	private static ResourceManager resourceMan;

	private static CultureInfo resourceCulture;

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static ResourceManager ResourceManager
	{
		get
		{
			if (resourceMan == null)
			{
				resourceMan = new ResourceManager("CustomerBaseModule.Strings.SR", typeof(SR).Assembly);
			}
			return resourceMan;
		}
	}

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	public static CultureInfo Culture
	{
		get
		{
			return resourceCulture;
		}
		set
		{
			resourceCulture = value;
		}
	}

	public static string Abbruch => ResourceManager.GetString("Abbruch", resourceCulture);

	public static string akt_Jahr => ResourceManager.GetString("akt Jahr", resourceCulture);

	public static string Bank => ResourceManager.GetString("Bank", resourceCulture);

	public static string Bank_ => ResourceManager.GetString("Bank:", resourceCulture);

	public static string Bankdaten => ResourceManager.GetString("Bankdaten", resourceCulture);

	public static string Buchungen_ => ResourceManager.GetString("Buchungen:", resourceCulture);

	public static string Divers => ResourceManager.GetString("Divers", resourceCulture);

	public static string Eintrag_gelöscht => ResourceManager.GetString("Eintrag gelöscht", resourceCulture);

	public static string Eintrag_gespeichert => ResourceManager.GetString("Eintrag gespeichert", resourceCulture);

	public static string Email => ResourceManager.GetString("Email", resourceCulture);

	public static string Email_ => ResourceManager.GetString("Email:", resourceCulture);

	public static string Export => ResourceManager.GetString("Export", resourceCulture);

	public static string Gültigkeit => ResourceManager.GetString("Gültigkeit", resourceCulture);

	public static string Gültigkeit_ => ResourceManager.GetString("Gültigkeit:", resourceCulture);

	public static string IDclient => ResourceManager.GetString("IDclient", resourceCulture);

	public static string Karte_1 => ResourceManager.GetString("Karte 1", resourceCulture);

	public static string Karte_1_Gültigkeit => ResourceManager.GetString("Karte 1 Gültigkeit", resourceCulture);

	public static string Karte_2 => ResourceManager.GetString("Karte 2", resourceCulture);

	public static string Karte_2_Gültigkeit => ResourceManager.GetString("Karte 2 Gültigkeit", resourceCulture);

	public static string Karte_3 => ResourceManager.GetString("Karte 3", resourceCulture);

	public static string Karte_3_Gültigkeit => ResourceManager.GetString("Karte 3 Gültigkeit", resourceCulture);

	public static string Karte_wurde_erfolgreich_zugeordnet => ResourceManager.GetString("Karte wurde erfolgreich zugeordnet", resourceCulture);

	public static string Karte_wurde_schon_zugeordnet => ResourceManager.GetString("Karte wurde schon zugeordnet", resourceCulture);

	public static string Karte_zuordnen => ResourceManager.GetString("Karte zuordnen", resourceCulture);

	public static string Kartenattribute => ResourceManager.GetString("Kartenattribute", resourceCulture);

	public static string KartenNr => ResourceManager.GetString("KartenNr", resourceCulture);

	public static string KartenNr_ => ResourceManager.GetString("KartenNr:", resourceCulture);

	public static string Kartenzuordnung => ResourceManager.GetString("Kartenzuordnung", resourceCulture);

	public static string Kartenzuordnungen_können_nicht_aus_einer_laufenden_Auszahlung_getätigt_werden => ResourceManager.GetString("Kartenzuordnungen können nicht aus einer laufenden Auszahlung getätigt werden", resourceCulture);

	public static string Kategorie => ResourceManager.GetString("Kategorie", resourceCulture);

	public static string Kundenkarte => ResourceManager.GetString("Kundenkarte", resourceCulture);

	public static string KundenNr => ResourceManager.GetString("KundenNr", resourceCulture);

	public static string Löschen => ResourceManager.GetString("Löschen", resourceCulture);

	public static string Name => ResourceManager.GetString("Name", resourceCulture);

	public static string Neu => ResourceManager.GetString("Neu", resourceCulture);

	public static string Non_Virement => ResourceManager.GetString("Non Virement", resourceCulture);

	public static string Ort => ResourceManager.GetString("Ort", resourceCulture);

	public static string Ort_ => ResourceManager.GetString("Ort:", resourceCulture);

	public static string Plz => ResourceManager.GetString("Plz", resourceCulture);

	public static string PLZ_ => ResourceManager.GetString("PLZ:", resourceCulture);

	public static string SEPA => ResourceManager.GetString("SEPA", resourceCulture);

	public static string Speichern => ResourceManager.GetString("Speichern", resourceCulture);

	public static string Strasse => ResourceManager.GetString("Strasse", resourceCulture);

	public static string Strasse_ => ResourceManager.GetString("Strasse:", resourceCulture);

	public static string Suche_nach_Name_oder_Karte => ResourceManager.GetString("Suche nach Name oder Karte", resourceCulture);

	public static string Suchen => ResourceManager.GetString("Suchen", resourceCulture);

	public static string Telefon => ResourceManager.GetString("Telefon", resourceCulture);

	public static string Telefon_ => ResourceManager.GetString("Telefon:", resourceCulture);

	public static string Test => ResourceManager.GetString("Test", resourceCulture);

	public static string Überweisung_halbjährlich => ResourceManager.GetString("Überweisung halbjährlich", resourceCulture);

	public static string Überweisung_jährlich => ResourceManager.GetString("Überweisung jährlich", resourceCulture);

	public static string Überweisung_vierteljährlich => ResourceManager.GetString("Überweisung vierteljährlich", resourceCulture);

	public static string Umsatz_ => ResourceManager.GetString("Umsatz:", resourceCulture);

	public static string Ungültige_KartenNr => ResourceManager.GetString("Ungültige KartenNr", resourceCulture);

	public static string Vorjahr => ResourceManager.GetString("Vorjahr", resourceCulture);

	public static string Vorname => ResourceManager.GetString("Vorname", resourceCulture);

	public static string Vorname_ => ResourceManager.GetString("Vorname:", resourceCulture);

	public static string Wollen_Sie_wirklich_diesen_Kundeneintrag_löschen => ResourceManager.GetString("Wollen Sie wirklich diesen Kundeneintrag löschen", resourceCulture);

	internal SR()
	{
	}
}
