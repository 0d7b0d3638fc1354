/*
 * Region name strings for code that looks up regions, for example through SafeAddViewToRegion. The
 * string, not the field name, must match the registered region, and several differ from their
 * field: MainContentRegion holds "MainContent".
 */
namespace Contracts.Regions;

public static class KnownRegionNames
{
    /// <summary>
    /// These are assignable static fields, not constants, so an assignment anywhere would change
    /// the name for every caller.
    /// </summary>
    public static string PrinterRegion = "PrinterRegion";
    public static string MainContentRegion = "MainContent";
    public static string NavigationContentLeftRegion = "NavigationContentLeft";
    public static string NavigationContentRightRegion = "NavigationContentRight";
    public static string NavigationContentRightBottomRegion = "NavigationContentRightBottom";
    public static string StatusContentRegion = "StatusContent";
    public static string DialogContentRegion = "DialogContent";
    public static string KasseArticleContentRegion = "KasseArticleContent";
    public static string TaxArticleContentRegion = "TaxArticleContent";
    public static string LagerArticleContentRegion = "LagerArticleContent";
    public static string SupplierArticleContentRegion = "SupplierArticleContent";
    public static string CustomerBankContentRegion = "CustomerBankContent";
    public static string CustomerPaymentContentRegion = "CustomerPaymentContent";
    public static string ArticleTabRegion = "ArticleTab";
    public static string SerialNumberSearchRegion = "SerialNumberSearchRegion";
    public static string SerialNumberRegion = "SerialNumberRegion";
    public static string MainHeaderRegion = "MainHeaderRegion";
}
