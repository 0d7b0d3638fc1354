using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace BlacklistModule.Strings;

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
				resourceMan = new ResourceManager("BlacklistModule.Strings.SR", typeof(SR).Assembly);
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

	public static string Die_Karten_Nr_muss_8_stellig_sein => ResourceManager.GetString("Die Karten-Nr. muss 8-stellig sein", resourceCulture);

	public static string Wollen_Sie_die_Karte_entsperren => ResourceManager.GetString("Wollen Sie die Karte entsperren", resourceCulture);

	public static string Wollen_Sie_die_Karte_sperren => ResourceManager.GetString("Wollen Sie die Karte sperren", resourceCulture);

	public static string Füllen_Sie_bitte_alle_Felder_und_versuchen_Sie_es_erneut => ResourceManager.GetString("Füllen Sie bitte alle Felder und versuchen Sie es erneut", resourceCulture);

	public static string Vorgang_erfolgreich => ResourceManager.GetString("Vorgang erfolgreich", resourceCulture);

	public static string Vorgang_nicht_erfolgreich => ResourceManager.GetString("Vorgang nicht erfolgreich", resourceCulture);

	public static string Vorgang_abgebrochen => ResourceManager.GetString("Vorgang abgebrochen", resourceCulture);

	public static string Kein_Blacklist_Eintrag_vorhanden => ResourceManager.GetString("Kein Blacklist Eintrag vorhanden", resourceCulture);

	public static string Kundenkarte => ResourceManager.GetString("Kundenkarte", resourceCulture);
}
