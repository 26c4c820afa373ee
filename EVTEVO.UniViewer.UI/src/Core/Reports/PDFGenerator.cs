/*
 * Builds a MigraDoc report from a SessionReportModel once, in the constructor, and renders it to
 * PDF on demand. CreateDocument fills one section in order: a centered title and time range with a
 * shaded property table, a ruled line, a three-column notes table, and a footer with creation date
 * and page numbering. SavePDF renders the stored document afresh on each call. OpenPDF saves to a
 * per-session preview file and starts a process on it, kept so the next OpenPDF or Dispose can
 * kill it.
 */
using EVTEVO.UniViewer.UI.Models;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.Rendering;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace EVTEVO.UniViewer.UI.Core.Reports
{
    public class PdfGenerator : IDisposable
    {
        private readonly SessionReportModel _model;
        private Document _document;
        private Process _viewerProcess;

        public PdfGenerator(SessionReportModel model)
        {
            _model = model;
            CreateDocument();
        }

        /// <summary>
        /// Preview path in the roaming application data folder, named from the session title with
        /// invalid file name characters replaced; a title "Q1/Plan" gives
        /// "Q1_Plan_Report_Preview.pdf".
        /// </summary>
        private string TempFile =>
            $@"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}/{
                GetValidPathFromString(_model.SessionTitle)}_Report_Preview.pdf";

        /// <summary>
        /// Usable text width is the page width minus the left and right margins, each 15 mm from
        /// CreateDocument. Column widths below are fractions of it, so it must be read after
        /// _document is assigned; before that it is 0.
        /// </summary>
        private Unit PageWidth => _document == null ?
            0 :
            _document.DefaultPageSetup.PageWidth - (_document.DefaultPageSetup.LeftMargin + _document.DefaultPageSetup.RightMargin);

        public void SavePDF(string path)
        {
            var renderer = new PdfDocumentRenderer() { Document = _document };
            renderer.RenderDocument();
            renderer.PdfDocument.Save(path);
        }

        public void OpenPDF()
        {
            // Ends the previous preview before the same temp file is rewritten; only a viewer
            // started by this instance is known here.
            _viewerProcess?.Kill();

            SavePDF(TempFile);
            this._viewerProcess = Process.Start(TempFile);
        }

        private void CreateDocument()
        {
            // _document is assigned before the Add* calls because PageWidth reads its page setup
            // to size table columns.
            this._document = new Document();
            _document.DefaultPageSetup.TopMargin = Unit.FromMillimeter(15);
            _document.DefaultPageSetup.RightMargin = Unit.FromMillimeter(15);
            _document.DefaultPageSetup.LeftMargin = Unit.FromMillimeter(15);

            _document.UseCmykColor = true;
            _document.FootnoteNumberStyle = FootnoteNumberStyle.Arabic;
            _document.FootnoteLocation = FootnoteLocation.BottomOfPage;
            _document.FootnoteNumberingRule = FootnoteNumberingRule.RestartPage;
            _document.FootnoteStartingNumber = 1;

            // All content goes into this one section in call order; the footer added last is
            // repeated on each page of the section.
            Section section = this._document.AddSection();

            AddHeader(section, _model);
            AddHorizontalLine(section);
            AddBody(section, _model);
            AddFooter(section, _model);
        }

        private void AddHeader(Section section, SessionReportModel model)
        {
            Paragraph para = section.AddParagraph();
            para.Format.Alignment = ParagraphAlignment.Center;
            para.AddFormattedText(model.SessionTitle).Size = 22;

            Paragraph para1 = section.AddParagraph();
            para1.Format.Alignment = ParagraphAlignment.Center;
            para1.Format.Borders.DistanceFromTop = Unit.FromPoint(6);
            para1.Format.Borders.DistanceFromBottom = Unit.FromPoint(15);
            para1.AddFormattedText($"{model.SessionStartTime:MMMM dd, h:mm tt} - {model.SessionEndTime:MMMM dd, h:mm tt}").Italic = true;

            Table table = section.AddTable();
            table.TopPadding = 2;
            table.BottomPadding = 2;
            table.Shading.Color = new Color(100, 201, 201, 201);

            // The label column gets a third of the width plus 10 points and the value column two
            // thirds minus 10, so together they still span exactly the usable width.
            table.AddColumn((PageWidth / 3) + 10);
            table.AddColumn((PageWidth * 2 / 3) - 10);


            foreach (var prop in model.SessionProperties)
            {
                var row = table.AddRow();
                row[0].AddParagraph().AddFormattedText($"{prop.Key}:", TextFormat.Bold);
                row[1].AddParagraph().AddFormattedText($"{prop.Value}");
            }
        }

        private void AddBody(Section section, SessionReportModel model)
        {
            Table table = section.AddTable();
            table.TopPadding = 2;
            table.BottomPadding = 2;
            table.Format.Font.Size = 12;

            // Widths of 2/12, 3/12 and 7/12 of the usable width add up to the full width.
            table.AddColumn(PageWidth * 2/12);
            table.AddColumn(PageWidth * 3/12);
            table.AddColumn(PageWidth * 7/12);

            var row = table.AddRow();
            // A heading row is repeated by MigraDoc at the top of each page the table continues
            // onto.
            row.HeadingFormat = true;
            row[0].AddParagraph().AddFormattedText("Time", TextFormat.Bold);
            row[1].AddParagraph().AddFormattedText(model.SpeakerColumnHeader, TextFormat.Bold);
            row[2].AddParagraph().AddFormattedText(model.NotesColumnHeader, TextFormat.Bold);

            // One row per event in the order the model yields them; interpolation turns a null
            // speaker or note into empty text.
            foreach(var note in model.Events)
            {
                row = table.AddRow();
                row[0].AddParagraph().AddFormattedText($"{note.TimeStamp:H:mm:ss tt}");
                row[1].AddParagraph().AddFormattedText($"{note.Speaker}");
                row[2].AddParagraph().AddFormattedText($"{note.Notes}");                
            }


        }

        /// <summary>
        /// Replaces each character the platform forbids in file names with '_', one character at a
        /// time; on Windows "Q1: Plan?" becomes "Q1_ Plan_".
        /// </summary>
        private string GetValidPathFromString(string text) =>
            Path.GetInvalidFileNameChars().Aggregate(
                text,
                (current, c) =>
                    current.Replace(c, '_'));

        private void AddFooter(Section section, SessionReportModel model)
        {
            // An empty footer paragraph with a 1-point bottom border draws a rule above the footer
            // table.
            section.Footers.Primary.AddParagraph().Format.Borders.Bottom.Width = 1;


            Table table = section.Footers.Primary.AddTable();
            table.Format.SpaceBefore = 10;

            table.AddColumn(PageWidth / 3);
            table.AddColumn(PageWidth / 3);
            table.AddColumn(PageWidth / 3);

            var row = table.AddRow();
            row[0].Format.Alignment = ParagraphAlignment.Left;
            // DateTime.Now is read while the document is built in the constructor, not when it is
            // saved.
            row[0].AddParagraph().AddFormattedText($"Created by EVTEVO on {DateTime.Now.ToShortDateString()}");

            row[2].Format.Alignment = ParagraphAlignment.Right;
            var paragraph = row[2].AddParagraph();
            paragraph.AddFormattedText("-Page ");
            // Page and page-count fields are filled in at render time, giving text like "-Page 2
            // of 5-".
            paragraph.AddPageField();
            paragraph.AddFormattedText(" of ");
            paragraph.AddNumPagesField();
            paragraph.AddFormattedText("-");
        }

        private void AddHorizontalLine(Section section)
        {
            Paragraph para1 = section.AddParagraph();
            para1.Format.Borders.Bottom.Width = 1;
            para1.Format.SpaceAfter = 10;
            para1.Format.SpaceBefore = 10;
        }

        /// <summary>
        /// Kills the preview viewer if OpenPDF started one; otherwise nothing happens.
        /// </summary>
        public void Dispose() => _viewerProcess?.Kill();
    }
}
