namespace CardBackModule.Strings {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    public class SR {
        private static global::System.Resources.ResourceManager resourceMan;
        internal SR() { }
        public static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("CardBackModule.Strings.SR", typeof(SR).Assembly);
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        public static string Belege => ResourceManager.GetString("Belege", Culture);
        public static string Bitte_Karte => ResourceManager.GetString("Bitte Karte", Culture);
        public static string Erkennbarer_Wert_auf_der_Karte => ResourceManager.GetString("Erkennbarer Wert auf der Karte", Culture);
        public static string Karte_ist_defekt__Bitte_Karte_ziehen => ResourceManager.GetString("Karte ist defekt. Bitte Karte ziehen", Culture);
        public static string Mitglied => ResourceManager.GetString("Mitglied", Culture);
        public static string Rckgabe_abgeschlossen => ResourceManager.GetString("Rückgabe abgeschlossen", Culture);
        public static string Rckgabe_abgeschlossen__Beleg_drucken => ResourceManager.GetString("Rückgabe abgeschlossen. Beleg drucken", Culture);
        public static string UNBEKANNT => ResourceManager.GetString("UNBEKANNT", Culture);
        public static string Unbekannte_Karte_Code0001 => ResourceManager.GetString("Unbekannte Karte Code0001", Culture);
        public static string Unbekannte_Karte_Code0002 => ResourceManager.GetString("Unbekannte Karte Code0002", Culture);
        public static string Ungltige_Karte => ResourceManager.GetString("Ungültige Karte", Culture);
        public static string Wollen_Sie_den_Vorgang_fortsetzen => ResourceManager.GetString("Wollen Sie den Vorgang fortsetzen", Culture);
        public static string Wollen_Sie_wirklich_diese_Karte_zurckgeben => ResourceManager.GetString("Wollen Sie wirklich diese Karte zurückgeben", Culture);
    }
}
