/*
 * Builds an Excel workbook in memory from a list of Data records, with one header row and then one
 * row per record. It asks the user for a target path through a save dialog, writes the file there
 * and opens it with the program associated with .xlsx. The workbook lives only inside
 * ExportToExcel and is disposed when the method exits, including when the dialog is cancelled.
 */
using System;
using System.Collections.Generic;
using Contracts.ContentServices.ExcelTools;
using DomainClasses.Models;

namespace ExcelToolsModule.Tools;

using ClosedXML.Excel;
using System.Diagnostics;

public class DataGridExcelTools : IDataGridExcelTools
{
    public void ExportToExcel(List<Data> records)
    {
        // Erstellen einer neuen Excel-Arbeitsmappe
        using var workbook = new XLWorkbook();

        // Hinzufügen eines Arbeitsblatts
        var worksheet = workbook.Worksheets.Add("SC-Cash Excel Export");
        // Hinzufügen von Spaltenüberschriften
        worksheet.Cell("A1").Value = "ID";
        worksheet.Cell("B1").Value = "Datum";
        worksheet.Cell("C1").Value = "Karten-Nr.";
        worksheet.Cell("D1").Value = "Buchung";
        worksheet.Cell("E1").Value = "Bonus";
        worksheet.Cell("F1").Value = "Betrag";
        worksheet.Cell("G1").Value = "Neuer Kartenwert";
        worksheet.Cell("H1").Value = "Name";
        worksheet.Cell("I1").Value = "KA";
        worksheet.Cell("J1").Value = "SA";
        worksheet.Cell("K1").Value = "Benutzer";
        worksheet.Cell("L1").Value = "Terminal/Tür";
        worksheet.Cell("M1").Value = "Ausgesen am";

        // The header style covers only A1:M1, the thirteen columns labelled above.
        var range = worksheet.Range("A1:M1");
        //set bold           
        range.Style.Alignment.Horizontal = XLAlignmentHorizontalValues.Center;
        range.Style.Font.Bold = true;
        range.Style.Fill.BackgroundColor = XLColor.CornflowerBlue;
        range.Style.Border.TopBorder = XLBorderStyleValues.Thin;
        range.Style.Border.BottomBorder = XLBorderStyleValues.Thin;
        range.Style.Border.RightBorder = XLBorderStyleValues.Thin;
        range.Style.Border.LeftBorder = XLBorderStyleValues.Thin;

        // Data starts on row 2 because row 1 holds the headers, so three records fill rows 2, 3
        // and 4.
        var row = 2;
        foreach (var data in records)
        {
            worksheet.Cell($"A{row}").Value = data.ID;
            // Each cell gets its number format along with its value, so the date column and the
            // four money columns D to G display formatted.
            worksheet.Cell($"B{row}").Style.NumberFormat.Format = "dd.mm.yyyy hh:mm:ss";
            worksheet.Cell($"B{row}").Value = data.BookingDate;
            worksheet.Cell($"C{row}").Value = data.CardNumber;
            worksheet.Cell($"D{row}").Style.NumberFormat.Format = "#,##0.00 €";
            worksheet.Cell($"D{row}").Value = data.BookingValue;
            worksheet.Cell($"E{row}").Style.NumberFormat.Format = "#,##0.00 €";
            worksheet.Cell($"E{row}").Value = data.Bonus;
            worksheet.Cell($"F{row}").Style.NumberFormat.Format = "#,##0.00 €";
            worksheet.Cell($"F{row}").Value = data.PaymentValue;
            worksheet.Cell($"G{row}").Style.NumberFormat.Format = "#,##0.00 €";
            worksheet.Cell($"G{row}").Value = data.NewCardValue;
            worksheet.Cell($"H{row}").Value = data.Namen;
            worksheet.Cell($"I{row}").Value = data.CostType;
            worksheet.Cell($"J{row}").Value = data.DataType;
            worksheet.Cell($"K{row}").Value = data.User.UserName;
            worksheet.Cell($"L{row}").Value = data.Terminal;
            worksheet.Cell($"M{row}").Value = data.Ausgelesen;

            row++;
        }

        // Widths are sized only after all rows are written, so each column fits its longest entry.
        worksheet.Columns().AdjustToContents();

        var saveFileDialog = new Microsoft.Win32.SaveFileDialog
        {
            AddExtension = true,
            CheckPathExists = true,
            Filter = "Excel xlsx|*.xlsx"
        };

        var saveFile = saveFileDialog.ShowDialog();
        // ShowDialog returns a nullable bool, and anything but true (cancel or close) ends the
        // export without saving.
        if (saveFile != true) return;
        var fileName = saveFileDialog.FileName;
        // The check ignores case, so "report.XLSX" is kept as is while "report" becomes
        // "report.xlsx".
        if (!fileName.EndsWith(".xlsx", StringComparison.CurrentCultureIgnoreCase))
            fileName += ".xlsx";

        workbook.SaveAs(fileName);

        // UseShellExecute makes the operating system open the saved file with the program
        // registered for its extension.
        var fileOpenInfoProcess = new ProcessStartInfo
        {
            FileName = fileName,
            UseShellExecute = true
        };

        Process.Start(fileOpenInfoProcess);
    }
}
