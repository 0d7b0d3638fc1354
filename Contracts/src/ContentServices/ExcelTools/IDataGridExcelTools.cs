/*
 * Contract for exporting a list of Data records to Excel.
 */
using DomainClasses.Models;
using System.Collections.Generic;

namespace Contracts.ContentServices.ExcelTools;

public interface IDataGridExcelTools
{
    void ExportToExcel(List<Data> records);
}
