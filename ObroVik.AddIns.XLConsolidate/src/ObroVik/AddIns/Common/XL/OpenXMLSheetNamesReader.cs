/*
 * Lists the sheet names of an Open XML workbook file by reading its zip package directly, without
 * Excel. GetWorksheetNames follows the package relationships in order. The root _rels/.rels gives
 * the workbook part's path, and that path gives the workbook's own .rels file, whose worksheet
 * relationships supply a set of Ids. Sheet entries in the workbook part are kept only if their
 * r:id is in that set. Each XML part is extracted into memory and parsed with XmlDocument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;

namespace ObroVik.AddIns.Common.XL
{
    [System.Runtime.InteropServices.ComVisible(false)]
    internal class OpenXMLSheetNamesReader
    {
        /// <summary>
        /// Relationship type URIs from the Open XML package schema; each is compared exactly
        /// against a Relationship element's Type attribute.
        /// </summary>
        private const string documentRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument";
        private const string worksheetRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet";
        private const string chartsheetRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chartsheet";
        private const string dialogsheetRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/dialogsheet";
        private const string intlMacrosheetRelationshipType = "http://schemas.microsoft.com/office/2006/relationships/xlIntlMacrosheet";
        private const string macrosheetRelationshipType = "http://schemas.microsoft.com/office/2006/relationships/xlMacrosheet";

        /// <summary>
        /// Returns names in the order the workbook part lists its sheets. The zip is opened
        /// read-only and closed in finally even when a step throws; in that case the exception
        /// propagates and nothing is returned.
        /// </summary>
        public static string[] GetWorksheetNames(string fileName, bool visibleOnly)
        {
            List<string> ret = null;
            System.IO.Compression.ZipStorer zip = System.IO.Compression.ZipStorer.Open(fileName, System.IO.FileAccess.Read);
            try
            {
                List<System.IO.Compression.ZipStorer.ZipFileEntry> entries = zip.ReadCentralDir();
                System.IO.Compression.ZipStorer.ZipFileEntry rootRelationships = GetFileEntryByFileName(entries, "_rels/.rels");


                // The target is a part path such as xl/workbook.xml, sometimes with a leading
                // slash.
                string workbookPartTargetUri = GetRelationshipTargetUri(zip, rootRelationships, documentRelationshipType);
                System.IO.Compression.ZipStorer.ZipFileEntry workbookPart = GetFileEntryByFileName(entries, workbookPartTargetUri);

                string workbookRelationshipsFileName = MakeWorkbookRelationshipsFileName(workbookPartTargetUri);
                System.IO.Compression.ZipStorer.ZipFileEntry workbookPartRelationships = GetFileEntryByFileName(entries, workbookRelationshipsFileName);

                // Only Ids of worksheet relationships are collected, which is what drops chart,
                // dialog and macro sheets in GetSheetsInfo.
                List<string> worksheetIDs = GetRelationshipIDs(zip, workbookPartRelationships, worksheetRelationshipType);
                ret = GetSheetsInfo(zip, workbookPart, worksheetIDs, visibleOnly);

            }
            finally
            {
                zip.Close();
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Finds a zip entry by case-insensitive name. Relationship targets may start with a slash
        /// while zip entry names do not, so on a miss one leading slash is removed and the search
        /// repeats. If nothing matches, a default-constructed entry is returned, not null.
        /// </summary>
        private static System.IO.Compression.ZipStorer.ZipFileEntry GetFileEntryByFileName(List<System.IO.Compression.ZipStorer.ZipFileEntry> fileEntryList, string fileName)
        {
            System.IO.Compression.ZipStorer.ZipFileEntry emptyEntry = new System.IO.Compression.ZipStorer.ZipFileEntry();

            foreach (System.IO.Compression.ZipStorer.ZipFileEntry fe in fileEntryList)
            {
                if (string.Equals(fe.FilenameInZip, fileName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return fe;
                }
            }
            if (fileName.Substring(0, 1) == "/")
            {
                fileName = fileName.Substring(1, fileName.Length - 1);
                foreach (System.IO.Compression.ZipStorer.ZipFileEntry fe in fileEntryList)
                {
                    if (string.Equals(fe.FilenameInZip, fileName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return fe;
                    }
                }
            }

            return emptyEntry;
        }

        private static string GetRelationshipTargetUri(System.IO.Compression.ZipStorer zip, System.IO.Compression.ZipStorer.ZipFileEntry relsEntry, string relationshipType)
        {
            string ret = string.Empty;
            using (MemoryStream ms = new MemoryStream())
            {
                zip.ExtractFile(relsEntry, ms);
                XmlDocument relsXml = new XmlDocument();
                relsXml.XmlResolver = null;
                // Extraction leaves the stream at its end; without rewinding, Load would read no
                // data.
                ms.Position = 0;
                relsXml.Load(ms);
                XmlNamespaceManager xnm = new XmlNamespaceManager(relsXml.NameTable);
                // XPath 1.0 cannot match elements in a default namespace by bare name, so the
                // root's namespace is bound to the prefix default for the query.
                xnm.AddNamespace("default", relsXml.DocumentElement.NamespaceURI);

                // Only the first Relationship with the requested Type counts; its Target value is
                // the result.
                XmlNode pathNode = relsXml.SelectSingleNode(string.Format("//default:Relationships/default:Relationship[@Type='{0}']/@Target", relationshipType), xnm);
                ret = pathNode.Value;
            }
            return ret;
        }

        /// <summary>
        /// Inserts _rels/ before the file name and appends .rels: xl/workbook.xml gives
        /// xl/_rels/workbook.xml.rels. With no slash LastIndexOf returns -1, so workbook.xml gives
        /// _rels/workbook.xml.rels. A leading slash is kept here and stripped later by
        /// GetFileEntryByFileName.
        /// </summary>
        private static string MakeWorkbookRelationshipsFileName(string workbookPartTargetUri)
        {
            int ind = workbookPartTargetUri.LastIndexOf("/");
            string ret = workbookPartTargetUri.Substring(0, ind + 1) + "_rels/" + workbookPartTargetUri.Substring(ind + 1) + ".rels";
            return ret;
        }

        /// <summary>
        /// Uses the same extraction and namespace setup as GetRelationshipTargetUri, but collects
        /// the Id of every matching Relationship; the list is empty if none match.
        /// </summary>
        private static List<string> GetRelationshipIDs(System.IO.Compression.ZipStorer zip, System.IO.Compression.ZipStorer.ZipFileEntry relsEntry, string relationshipType)
        {
            List<string> ret = new List<string>();
            using (MemoryStream ms = new MemoryStream())
            {
                zip.ExtractFile(relsEntry, ms);
                XmlDocument relsXml = new XmlDocument();
                relsXml.XmlResolver = null;
                ms.Position = 0;
                relsXml.Load(ms);
                XmlNamespaceManager xnm = new XmlNamespaceManager(relsXml.NameTable);
                xnm.AddNamespace("default", relsXml.DocumentElement.NamespaceURI);
                XmlNodeList idNodes = relsXml.SelectNodes(string.Format("//default:Relationships/default:Relationship[@Type='{0}']/@Id", relationshipType), xnm);
                foreach (XmlNode idNode in idNodes)
                {
                    ret.Add(idNode.Value);
                }

            }
            return ret;
        }

        /// <summary>
        /// Walks the sheet elements of the workbook part in document order. A name is kept only if
        /// its r:id is in worksheetIDs and, when visibleOnly is set, its state passes the check
        /// below.
        /// </summary>
        private static List<string> GetSheetsInfo(System.IO.Compression.ZipStorer zip, System.IO.Compression.ZipStorer.ZipFileEntry workbookPartFileEntry, List<string> worksheetIDs, bool visibleOnly)
        {
            List<string> ret = new List<string>();
            using (MemoryStream ms = new MemoryStream())
            {
                zip.ExtractFile(workbookPartFileEntry, ms);
                XmlDocument workbookXml = new XmlDocument();
                workbookXml.XmlResolver = null;
                ms.Position = 0;
                workbookXml.Load(ms);
                XmlNamespaceManager xnm = new XmlNamespaceManager(workbookXml.NameTable);
                xnm.AddNamespace("default", workbookXml.DocumentElement.NamespaceURI);
                foreach (XmlNode s in workbookXml.SelectNodes("//default:workbook/default:sheets/default:sheet", xnm))
                {
                    string sheetname = s.Attributes["name"].Value;
                    // The attribute is looked up by its qualified name, so it must carry the
                    // literal prefix r in the workbook XML.
                    string sheetid = s.Attributes["r:id"].Value;
                    XmlAttribute stateAttribute = s.Attributes["state"];
                    bool addthis = true;
                    addthis = addthis && worksheetIDs.Contains(sheetid);
                    if (visibleOnly)
                    {
                        // A state of hidden or veryHidden counts as not visible; no state, or
                        // the state "visible", is visible.
                        addthis = addthis && (stateAttribute == null || stateAttribute.Value == "visible");
                    }
                    if (addthis)
                    {
                        ret.Add(sheetname);
                    }
                }

            }
            return ret;
        }

    }
}
