/*
 * Registers Receipt as the IReceipt implementation and, at initialization, makes sure a documents
 * folder exists under the user's My Documents folder. The folder name is a localized string looked
 * up with a fixed key, so it follows the current UI culture. Prism loads this module after the one
 * named CashModule.
 */
using System;
using System.IO;
using BookingReceipt.Receipts.CashModule;
using BookingReceipt.Strings;
using Contracts.ContentServices.Receipts;
using Prism.Ioc;
using Prism.Modularity;

namespace BookingReceipt;

[ModuleDependency("CashModule")]
public class BookingReceiptModule : IModule
{
    private const string DocumentFolderName = "Belege";

    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // Plain Register is transient in Prism, so each resolve yields a new Receipt.
        containerRegistry.Register<IReceipt, Receipt>();
    }

    public void OnInitialized(IContainerProvider containerProvider)
    {
        string documentsPath = GetDocumentsPath();
        if (Directory.Exists(documentsPath) is false)
        {
            Directory.CreateDirectory(documentsPath);
        }
    }

    private string GetDocumentsPath()
    {
        string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        LocalizedStrings localizedStrings = new LocalizedStrings();
        return Path.Combine(documentsPath, localizedStrings.GetLocalizedString(DocumentFolderName));
    }
}
