using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.Text;
using MailAttachmentDownloader.BaseTools.Extractions;
using MailAttachmentDownloader.BaseTools.Rules;
using MailAttachmentDownloader.BaseTools.Rules.Actions;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace MailAttachmentDownloader.Tests
{
    /// <summary>
    /// The database, document, SharePoint and extraction actions, run by the pipeline.
    /// </summary>
    [Collection("mail server")]
    public class DataActionTests
    {
        private readonly MailServer server;

        public DataActionTests(MailServer server)
        {
            this.server = server;
        }

        /// <summary>
        /// Serves both DDL and lookups. ExecuteScalar returns the first column of the first row, so
        /// a CREATE or INSERT gives no useful value.
        /// </summary>
        private static object Query(string sql)
        {
            using (var connection = new OdbcConnection(MailServer.DatabaseConnection))
            {
                connection.Open();
                using (var command = new OdbcCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        private static byte[] Pdf(int pages)
        {
            using (var document = new PdfDocument())
            using (var stream = new MemoryStream())
            {
                for (int i = 0; i < pages; i++)
                    document.AddPage();
                document.Save(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Import mode is enough to read PageCount and doesn't change the file.
        /// </summary>
        private static int Pages(string file)
        {
            using (var document = PdfReader.Open(file, PdfDocumentOpenMode.Import))
                return document.PageCount;
        }

        [Fact]
        public void ExtractionFillsAFieldThatSaveToDbAndLookupUse()
        {
            Query("CREATE TABLE invoices (number TEXT, file TEXT)");
            Query("CREATE TABLE customers (number TEXT, customer TEXT)");
            Query("INSERT INTO customers VALUES ('4711', 'ACME')");
            var group = new RuleGroup();
            // Captures the digits after "Invoice " in the subject. "Data Invoice 4711" gives
            // Number = "4711".
            group.Extractions.Add(new StandardExtraction("Number", @".*Invoice (\d+).*", "$1", ExtractionSource.EMAIL_SUBJECT));
            // The template leaves {Number} and {Filename} unquoted, so the action must quote the
            // values. The later WHERE number = '4711' checks this.
            group.DownloadActionsList.Add(new SaveToDbAction { SourceName = "test", TableName = "invoices", SqlTemplates = new[] { "INSERT INTO invoices VALUES ({Number}, {Filename})" } });
            // The selected column name becomes the field {customer}. Number 4711 finds "ACME",
            // which the metadata template then writes.
            group.DownloadActionsList.Add(new LookupFromDbAction { SourceName = "test", TableName = "customers", SqlTemplates = new[] { "SELECT customer FROM customers WHERE number = {Number}" } });
            group.DownloadActionsList.Add(new SaveMetaDataAction { IndexFormat = "{customer}" });
            string folder = server.RunGroup(group, "Data Invoice 4711", "data.txt", Encoding.ASCII.GetBytes("data"));

            // {Filename} is the saved file's path, so only its end is checked.
            Assert.EndsWith("data.txt", (string)Query("SELECT file FROM invoices WHERE number = '4711'"));
            Assert.Equal("ACME", File.ReadAllText(Directory.GetFiles(folder, "*" + SaveMetaDataAction.METADATA_EXTENSION).Single()));
        }

        [Fact]
        public void AdvancedExtractionReadsTheSavedFileToTheLineEnd()
        {
            // The search finds "Total:" and END_OF_LINE takes the rest of that line, " 42.50".
            // TransformRemoveSpaces then leaves "42.50".
            var extraction = new AdvancedExtractionAction("Amount", ExtractionSource.FILE_CONTENTS);
            extraction.Extraction.SearchRegEx = "Total:";
            extraction.Extraction.ExtractionStrategy = ExtractionStrategy.END_OF_LINE;
            extraction.Extraction.TransformRemoveSpaces = true;
            string folder = server.RunRule("Data advanced", "totals.txt", Encoding.ASCII.GetBytes("Invoice\nTotal: 42.50\nThanks\n"),
                extraction, new SaveMetaDataAction { IndexFormat = "{Amount}" });
            Assert.Equal("42.50", File.ReadAllText(Directory.GetFiles(folder, "*" + SaveMetaDataAction.METADATA_EXTENSION).Single()));
        }

        [Fact]
        public void StoreCsvToDbStoresEachRow()
        {
            Query("CREATE TABLE orders (item TEXT, amount TEXT)");
            // With StartsWithHeaderRow, "item,amount" is skipped. The quoted "bolts, small" keeps
            // its comma as one field, which leaves two data rows.
            var store = new StoreCsvToDbAction { SourceName = "test", TableName = "orders", StartsWithHeaderRow = true, SqlTemplates = new[] { "INSERT INTO orders VALUES ({Item}, {Amount})" } };
            // FieldIndex maps each CSV column to the field name used as a placeholder in the SQL
            // template.
            store.FieldInfosByCsvFieldName.Add(new FieldInfo { FieldIndex = 0, FieldName = "Item", Selected = true });
            store.FieldInfosByCsvFieldName.Add(new FieldInfo { FieldIndex = 1, FieldName = "Amount", Selected = true });
            server.RunRule("Data csv", "orders.csv", Encoding.ASCII.GetBytes("item,amount\r\n\"bolts, small\",10\r\nnuts,20\r\n"), store);

            // COUNT(*) can come back as different numeric types depending on the driver, so it is
            // converted before comparing.
            Assert.Equal(2L, System.Convert.ToInt64(Query("SELECT COUNT(*) FROM orders")));
            Assert.Equal("10", Query("SELECT amount FROM orders WHERE item = 'bolts, small'"));
        }

        [Fact]
        public void SplitAndCollatePdfsMakeNewDocuments()
        {
            var split = new SplitPDFsAction { SplitIndividualPages = true };
            var collate = new CollatePDFsAction { CollatePDFsFileTypes = CollatePDFsFileTypes.ALL_SAVED_FILES_BUT_ONCE_PER_EMAIL, PDFsOnly = true, FilenameFormat = "all" };
            // Splitting the 3-page file gives three_1 to three_3, matched by "?". Collating the
            // original plus the three single pages gives 3 + 3 = 6 pages in all.pdf.
            string folder = server.RunRule("Data pdf", "three.pdf", Pdf(3), split, collate);

            Assert.Equal(3, Directory.GetFiles(folder, "*three_?.pdf").Count());
            Assert.Equal(6, Pages(Path.Combine(folder, "all.pdf")));
        }

        [Fact]
        public void DocConversionMakesAPdfThatIsPrinted()
        {
            // Stand-in for the print spooler: an lp that keeps each job's file in a folder.
            string bin = Path.Combine(server.Folder, "bin");
            string printed = Path.Combine(server.Folder, "printed");
            Directory.CreateDirectory(bin);
            Directory.CreateDirectory(printed);
            // "for f; do :; done" leaves f set to the last argument, the file to print, which is
            // then copied into the printed folder.
            File.WriteAllText(Path.Combine(bin, "lp"), "#!/bin/sh\nfor f; do :; done\ncp \"$f\" " + printed + "/\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "lp")).WaitForExit();
            // Prepending bin makes this lp win the PATH lookup. The change lasts for the rest of
            // the test process.
            System.Environment.SetEnvironmentVariable("PATH", bin + ":" + System.Environment.GetEnvironmentVariable("PATH"));

            // ALL_KEY converts any input type to PDF, and the child print runs on the converted
            // file.
            var conversion = new DocConversionAction { ConversionDetails = new System.Collections.Generic.List<ConversionDetail> { new ConversionDetail { ConvertFromType = DocConversionAction.ALL_KEY, ConvertToType = "PDF" } } };
            conversion.SubActions.Add(new PrintAction { WaitToFinish = true });
            string folder = server.RunRule("Data convert", "letter.txt", Encoding.ASCII.GetBytes("Dear customer"), conversion);

            // letter.txt must become a one-page letter.pdf, and the file printed must be that same
            // PDF.
            string pdf = Directory.GetFiles(folder, "*letter.pdf").Single();
            Assert.Equal(1, Pages(pdf));
            Assert.Equal(Path.GetFileName(pdf), Path.GetFileName(Directory.GetFiles(printed).Single()));
        }

        [Fact]
        public void UploadToSharepointPutsTheFileIntoTheSiteFolder()
        {
            string site = Path.Combine(server.Folder, "site");
            Directory.CreateDirectory(Path.Combine(site, "Shared Documents"));
            server.RunRule("Data sharepoint", "upload.txt", Encoding.ASCII.GetBytes("upload"),
                new UploadToSharepointAction { SharepointSite = new System.Uri(site).AbsoluteUri, Folder = "/Shared Documents" });
            Assert.Equal("upload", File.ReadAllText(Directory.GetFiles(Path.Combine(site, "Shared Documents")).Single()));
        }
    }
}
