/*
 * Reads one Oracle option usage record by its id and turns its stored note into an HTML table that
 * is returned with the record's summary. RootCouseAnalysis loads the record's fields through
 * ClassReader and cuts the note into entries. It splits each entry into an entity, a result and
 * the remaining note text, and HTML-encodes each piece. Analyze then lays those entries out as
 * rows of a styled table with alternating row classes. The note text uses backslash-newline
 * markers as its separators.
 */
namespace Valnonex.LicenseManager.BizLogic.Services
{
    #region Using Directives

    using Valnonex.Common;
    using Valnonex.Contracts.LicenseManagement.DataContracts;
    using Valnonex.Contracts.LicenseManagement.ServiceContracts;
    using System;
    using System.Net;
    using System.Text;
    using talnerex.SPS.DataLayer;
    using talnerex.SPS.DataLayer.DataReader;

    #endregion Using Directives

    public class LCMOracleInstanceInfoDataService : ILCMOracleInstanceInfoDataService
    {
        #region Private Methods

        private OracleOptionAnalysis RootCouseAnalysis(
            Guid optionId)
        {
            // An HTML line break put in front of each "abbreviation:" occurrence in a note, so
            // that each occurrence starts on its own line in the rendered cell.
            const string mergeNoteKey = "<br>";
            var oracleOptionAnalysis = new OracleOptionAnalysis(optionId);

            // The fields are requested under aliases (Note, Abbrv, Name, InstanceName,
            // ComputerName), which are the keys the indexer lookups below use. Instance and
            // computer names are reached by navigating from the usage through its instance
            // relation.
            var dataReaderResult = ClassReader.GetValues(SPSDataEngineSchemaReader.ClassGetIDFromName("ASMOracleOptionClassUsage"), optionId,
                                                                    "Summary, Note as Note, Option.Abbrv as Abbrv, Option.Name as Name, \r\n" +
                                                                    "\t\t\t\tT(ASMOracleInstanceClassBase).Name as InstanceName, \r\n" +
                                                                    "\t\t\t\tT(ASMOracleInstanceClassBase).T(SPSApplicationClassInstance).InstalledOn.Name as ComputerName");

            var note = ConvertHelper.ParseString(dataReaderResult["Note"], "");
            oracleOptionAnalysis.Abbreviation = ConvertHelper.ParseString(dataReaderResult["Abbrv"], "");
            oracleOptionAnalysis.Name = ConvertHelper.ParseString(dataReaderResult["Name"], "");
            oracleOptionAnalysis.InstanceName = ConvertHelper.ParseString(dataReaderResult["InstanceName"], "");
            oracleOptionAnalysis.ComputerName = ConvertHelper.ParseString(dataReaderResult["ComputerName"], "");
            oracleOptionAnalysis.Summary = ConvertHelper.ParseString(dataReaderResult["Summary"], "");
            // Non-breaking-space entities are removed before encoding, because HtmlEncode would
            // turn "&nbsp;" into "&amp;nbsp;" and it would then show up literally in the table.
            note = note.Replace("&nbsp;", "");
            // Entries are separated by a doubled backslash-newline, and empty pieces are dropped;
            // for example "A\<CRLF>B\<CRLF>\<CRLF>C" yields the entries "A\<CRLF>B" and "C".
            string[] compareNote = note.Split(new string[] { "\\" + "\r\n" + "\\" + "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var entry in compareNote)
            {
                // Inside an entry, a single backslash-newline separates the fields: the first
                // piece becomes Entity, the second becomes Result, and all later pieces are joined
                // with no separator into Note, so "A\<CRLF>B" gives Entity "A", Result "B" and an
                // empty Note.
                string[] subEntry = entry.Split(new string[] { "\\" + "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                var tmpOracleOptionNote = new OracleOptionNote();
                // Note starts empty so that entries with fewer than three pieces still have a
                // non-null Note when Replace and StartsWith run below.
                tmpOracleOptionNote.Note = string.Empty;
                for (int pos = 0; pos < subEntry.Length; pos++)
                {
                    switch (pos)
                    {
                        case 0:
                            tmpOracleOptionNote.Entity = WebUtility.HtmlEncode(subEntry[pos]);
                            break;

                        case 1:
                            tmpOracleOptionNote.Result = WebUtility.HtmlEncode(subEntry[pos]);
                            break;

                        default:
                            tmpOracleOptionNote.Note += WebUtility.HtmlEncode(subEntry[pos]);
                            break;
                    }
                }

                // The abbreviation is encoded the same way as the note so the match works on
                // encoded text; with abbreviation "RAC", the note "RAC: x RAC: y" becomes
                // "<br>RAC: x <br>RAC: y", and the leading break is then cut off, leaving "RAC: x
                // <br>RAC: y".
                var encodedAbbreviation = WebUtility.HtmlEncode(oracleOptionAnalysis.Abbreviation);
                tmpOracleOptionNote.Note = tmpOracleOptionNote.Note.Replace(encodedAbbreviation + ":", mergeNoteKey + encodedAbbreviation + ":");
                if (tmpOracleOptionNote.Note.StartsWith(mergeNoteKey))
                {
                    tmpOracleOptionNote.Note = tmpOracleOptionNote.Note.Substring(mergeNoteKey.Length);
                }
                oracleOptionAnalysis.Desicion.Add(tmpOracleOptionNote);
            }
            return oracleOptionAnalysis;
        }
        #endregion


        #region Implementation of ILCMOracleInstanceInfoDataService

        public OracleOptionInfo Analyze(Guid optionId)
        {
            var rootCausalAnalysis = RootCouseAnalysis(optionId);
            var sb = new StringBuilder();

            #region Generate Root Analysis html

            // A border-spacing of 0 15px puts 15px of vertical space between rows and no
            // horizontal space.
            var addStyle = "<style type='text/css'>\r\n" +
                           "#rootCauseTbl{\t\r\n" +
                           "\tborder-collapse:separate;\r\n" +
                           "    border-spacing:0 15px;\r\n" +
                           "}\r\n" +
                           "</style> ";
            sb.Append(addStyle);

            // The first row holds only 1px-high images that fix the first two columns at 100px
            // each; it is a layout row, not a note.
            sb.Append("<table id='rootCauseTbl'>\r\n" +
                      "\t\t\t\t\t\t\t<tr><td width=100px><img height='1px' src='/WM/Images/empty.png'></td>\r\n" +
                      "\t\t\t\t\t\t\t<td width=100px><img height='1px' src='/WM/Images/empty.png'></td>\r\n" +
                      "\t\t\t\t\t\t\t<td><img height='1px' src='/WM/Images/empty.png'></td></tr>");
            var recordCount = 0;
            foreach (var note in rootCausalAnalysis.Desicion)
            {
                // Row classes alternate starting from the first note: recordCount 0 gives
                // igGridCell, 1 gives igGridAlternativeCell, 2 gives igGridCell again.
                sb.AppendFormat(@"<tr class ='{0}'>",
                                recordCount % 2 != 0
                                    ? "igGridAlternativeCell"
                                    : "igGridCell");

                // The cell values are inserted as they are, because they were already HTML-encoded
                // in RootCouseAnalysis; only the inserted line breaks in Note act as markup.
                sb.AppendFormat(@"<td style='vertical-align: top;'>{0}</td>", note.Entity);
                sb.AppendFormat(@"<td style='vertical-align: top;'>{0}</td>", note.Result);
                sb.AppendFormat(@"<td style='vertical-align: top;'>{0}</td>", note.Note);
                sb.Append("</tr>");
                recordCount++;
            }

            sb.Append("</table>");
            #endregion

            // Summary is passed through as read, without encoding, while RootCause carries the
            // whole table markup.
            return new OracleOptionInfo
            {
                Summary = rootCausalAnalysis.Summary,
                RootCause = sb.ToString()
            };
        }
        #endregion
    }
}
