namespace CashModule.Strings {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    public class SR {
        private static global::System.Resources.ResourceManager resourceMan;
        internal SR() { }
        public static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("CashModule.Strings.SR", typeof(SR).Assembly);
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        public static string Aktion => ResourceManager.GetString("Aktion", Culture);
        public static string Bitte_wählen_ => ResourceManager.GetString("Bitte wählen:", Culture);
        public static string Mitglied => ResourceManager.GetString("Mitglied", Culture);
        public static string Pro => ResourceManager.GetString("Pro", Culture);
        public static string Nur_anzeigen => ResourceManager.GetString("Nur anzeigen", Culture);
        public static string Türleser => ResourceManager.GetString("Türleser", Culture);
        public static string Ja => ResourceManager.GetString("Ja", Culture);
        public static string Nein => ResourceManager.GetString("Nein", Culture);
        public static string Bezeichnung => ResourceManager.GetString("Bezeichnung", Culture);
        public static string Nr_ => ResourceManager.GetString("Nr.", Culture);
    }
}
