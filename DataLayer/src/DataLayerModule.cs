/*
 * Wires the data layer into a Prism application. RegisterTypes maps each repository contract, and
 * the card data service, to its MongoDB- or LiteDB-backed class. OnInitialized, which Prism calls
 * after RegisterTypes, then seeds startup data through the resolved repositories. The nested SR
 * class is a strongly typed accessor for the DataLayer.Strings.SR resources, whose keys
 * CardDataService uses to name the default payment methods.
 */
using Contracts.Repositories;
using DataLayer.Repositories;
using Prism.Ioc;
using Prism.Modularity;
using DataLayer.Strings;
using Contracts.Controllers;
using MongoDB.Bson;
using System.Collections.Generic;
using DomainClasses.Models;

namespace DataLayer
{
    public class DataLayerModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Register without a lifetime is transient in Prism, so each resolve builds a new
            // repository; the constructors only look up collection handles, which keeps this
            // cheap.
            containerRegistry.Register<IBlacklistCardRepository, BlacklistCardRepository>();
            containerRegistry.Register<ICustomerRepository, CustomerRepository>();
            containerRegistry.Register<IDataRepository, DataRepository>();
            containerRegistry.Register<IRecordRepository, RecordRepository>();
            containerRegistry.Register<IUserRepository, UserRepository>();
            containerRegistry.Register<ISettingRepository, SettingRepository>();
            containerRegistry.Register<IProtocolRepository, ProtocolRepository>();
            // CardDataService's parameterized constructor takes the repositories registered above
            // plus an IController, so all of those must be resolvable for it.
            containerRegistry.Register<ICardDataService, CardDataService>();
            containerRegistry.Register<IBelegeExtendedRepository, BelegeExtendedRepository>();
            containerRegistry.Register<ITranslationRepository, TranslationRepository>();

        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            // Prism calls this after RegisterTypes, so the repositories registered above resolve
            // here; the three steps do not use one another's results.
            SetVersion(containerProvider);
            SetInitialCustomer(containerProvider);
            SetSettingsIndex(containerProvider);
        }

        private void SetSettingsIndex(IContainerProvider containerProvider)
        {
           
        }

        private static void SetInitialCustomer(IContainerProvider containerProvider)
        {
            // The customer with CustomerId -1 and last name UNBEKANNT is the placeholder owner
            // that CustomerRepository attaches unassigned cards to and that GetCustomers leaves
            // out.
            var customerRepository = containerProvider.Resolve<ICustomerRepository>();
            var customerLost = customerRepository.FindById(-1);
            if (customerLost == null)
            {
                // ID is set to a fresh ObjectId string up front, and Cards starts empty so later
                // card additions can add to it directly.
                Customer c = new Customer
                {
                    LastName = "UNBEKANNT",
                    IsActive = true,
                    ID= ObjectId.GenerateNewId().ToString(),
                    CustomerId = -1,
                    Cards = new List<Card>()
                };
                customerRepository.Insert(c);
            }
        }

        private static void SetVersion(IContainerProvider containerProvider)
        {
            // Runs on every start, writing the running controller's SoftwareVersion under the
            // Version key.
            var setting = containerProvider.Resolve<ISettingRepository>();
            var controller = containerProvider.Resolve<IController>();
            setting.SetKey("Version", controller.SoftwareVersion);
        }
    }

    namespace Strings
    {
        /// <summary>
        /// Each string property looks up its key in this assembly's DataLayer.Strings.SR resources,
        /// using Culture when set and the thread's current UI culture when Culture is null.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        internal class SR
        {

            /// <summary>
            /// Created on first ResourceManager access and reused after that.
            /// </summary>
            private static global::System.Resources.ResourceManager resourceMan;

            private static global::System.Globalization.CultureInfo resourceCulture;

            [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            internal SR()
            {
            }

            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Resources.ResourceManager ResourceManager
            {
                get
                {
                    // The lazy creation is not locked, so two threads racing here can each build
                    // an equivalent manager, and the last one assigned is kept.
                    if ((resourceMan == null))
                    {
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DataLayer.Strings.SR", typeof(SR).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }

            /// <summary>
            /// The backing field is static, so setting this changes the lookup culture for every
            /// property below, process-wide.
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Globalization.CultureInfo Culture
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

            internal static string Bar
            {
                get
                {
                    return ResourceManager.GetString("Bar", resourceCulture);
                }
            }

            internal static string Chipreturn
            {
                get
                {
                    return ResourceManager.GetString("Chipreturn", resourceCulture);
                }
            }

            /// <summary>
            /// The property name differs from its resource key, because EC-Zahlung is not a valid
            /// C# identifier.
            /// </summary>
            internal static string EC_Zahlung
            {
                get
                {
                    return ResourceManager.GetString("EC-Zahlung", resourceCulture);
                }
            }

            /// <summary>
            /// The resource key contains spaces, so the property replaces them with underscores,
            /// while GetString still uses the key as written.
            /// </summary>
            internal static string freue_Chips_Mannschaft
            {
                get
                {
                    return ResourceManager.GetString("freue Chips Mannschaft", resourceCulture);
                }
            }

            internal static string Rechnung
            {
                get
                {
                    return ResourceManager.GetString("Rechnung", resourceCulture);
                }
            }

            internal static string Standardnutzer
            {
                get
                {
                    return ResourceManager.GetString("Standardnutzer", resourceCulture);
                }
            }
        }
    }
}
