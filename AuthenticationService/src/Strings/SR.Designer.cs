namespace AuthenticationService.Strings
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    public class SR
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal SR()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("AuthenticationService.Strings.SR", typeof(SR).Assembly);
                }

                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string Abbruch => ResourceManager.GetString("Abbruch", resourceCulture);

        public static string Anmeldung_nicht_erfolgreich => ResourceManager.GetString("Anmeldung nicht erfolgreich", resourceCulture);

        public static string Benutzername_ => ResourceManager.GetString("Benutzername:", resourceCulture);

        public static string Datenimport => ResourceManager.GetString("Datenimport", resourceCulture);

        public static string Kennwort_ => ResourceManager.GetString("Kennwort:", resourceCulture);

        public static string Melden_Sie_sich_mit_Ihrem_Benutzernamen_an => ResourceManager.GetString("Melden Sie sich mit Ihrem Benutzernamen an", resourceCulture);

        public static string OK => ResourceManager.GetString("OK", resourceCulture);

        public static string Standardnutzer => ResourceManager.GetString("Standardnutzer", resourceCulture);

        public static string Test => ResourceManager.GetString("Test", resourceCulture);
    }
}
