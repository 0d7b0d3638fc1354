namespace BookingReceipt.Strings {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    public class SR {
        private static global::System.Resources.ResourceManager resourceMan;
        internal SR() { }
        public static global::System.Resources.ResourceManager ResourceManager => resourceMan ??= new global::System.Resources.ResourceManager("BookingReceipt.Strings.SR", typeof(SR).Assembly);
        public static global::System.Globalization.CultureInfo Culture { get; set; }
        public static string Belege => ResourceManager.GetString("Belege", Culture);
        public static string Buchungsbeleg => ResourceManager.GetString("Buchungsbeleg", Culture);
    }
}
