/*
 * Presents a contiguous range of another paginator's pages as a standalone document. Requested
 * page numbers are shifted by the range start, the count is clamped to the wrapped paginator's
 * pages, and page size and source pass straight through.
 */
using System;
using System.Windows.Controls;
using System.Windows.Documents;

namespace StatisticModule.Converters
{
    public class PageRangeDocumentPaginator : DocumentPaginator
    {
        private readonly int startIndex;
        private readonly int endIndex;
        private readonly DocumentPaginator paginator;

        public PageRangeDocumentPaginator(DocumentPaginator paginator, PageRange pageRange)
        {
            // PageRange is 1-based, so it is converted to 0-based indexes. PageFrom 3 gives
            // startIndex 2, so GetPage(0) returns the wrapped page 2.
            startIndex = pageRange.PageFrom - 1;
            endIndex = pageRange.PageTo - 1;
            this.paginator = paginator;
            // Clamps the end to the last existing page, read once here: PageTo 10 on a 5-page
            // document gives endIndex 4.
            endIndex = Math.Min(endIndex, this.paginator.PageCount - 1);
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            return paginator.GetPage(pageNumber + startIndex);
        }

        public override bool IsPageCountValid => true;

        public override int PageCount
        {
            get
            {
                // Yields 0 when the range starts past the document or is reversed; otherwise
                // startIndex 2 and endIndex 4 give 3 pages.
                if (startIndex > paginator.PageCount - 1) return 0;
                else if (startIndex > endIndex) return 0;
                else return endIndex - startIndex + 1;
            }
        }

        public override System.Windows.Size PageSize
        {
            get => paginator.PageSize;
            set => paginator.PageSize = value;
        }

        public override IDocumentPaginatorSource Source => paginator.Source;
    }
}
