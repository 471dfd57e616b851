using Valnonex.CUSTUtility.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using talnerex.SPS.Instrumentation;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Static helpers that tag logged text with a bracketed prefix naming its kind, so a log viewer
    /// can tell how to render the text after the message.
    /// </summary>
    public static class LogText
    {
        private static SortedList<LogTextKind, string> _prefixes;

        /// <summary>
        /// Gets the prefixes.
        /// </summary>
        /// <value>The prefixes.</value>
        public static SortedList<LogTextKind, string> Prefixes
        {
            // Built lazily on first read and never reset, so every caller shares one table; two
            // threads racing here may each build a table, and the last assignment wins.
            get
            {
                // Each kind must map to a distinct prefix, because GetKind reverses the lookup and
                // returns the first match. AnyText maps to "dbl", the same value GetPrefix falls
                // back to.
                return _prefixes ?? (_prefixes = new SortedList<LogTextKind, string> {
                  { LogTextKind.AnyText, "dbl"             },
                  { LogTextKind.Html, "dblhtml"            },
                  { LogTextKind.Xml, "dblxml"              },
                  { LogTextKind.Sql, "dblsql"              },
                  { LogTextKind.Asql, "dblasql"            },
                  { LogTextKind.AsqlXml, "dblaxml"         },
                  { LogTextKind.Json, "dbljson"            },
                  { LogTextKind.ModelScript, "dblms"       },
                  { LogTextKind.Java, "dbljava"            },
                  { LogTextKind.JavaScript, "dbljs"        },
                  { LogTextKind.CSharp, "dblcs"            },
                  { LogTextKind.VbDotNet, "dblvbn"         },
                  { LogTextKind.PowerShell, "dblps"        },
                  { LogTextKind.Php, "dblphp"              },
                  { LogTextKind.Typescript, "dblts"        },
                  { LogTextKind.FSharp, "dblfs"            },
                  { LogTextKind.Cpp, "dblcpp"              },
                  { LogTextKind.Css, "dblcss"              },
                  { LogTextKind.Aspx, "dblaspx"            },
                  { LogTextKind.HtmlCode, "dblhtcd"        },
                  { LogTextKind.WorkflowInstanceId, "dblwid" },
                  { LogTextKind.AnyCode, "dblc"            }
                });
            }
        }

        /// <summary>
        /// Gets the prefix.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <returns>System.String.</returns>
        public static string GetPrefix(LogTextKind kind)
        {
            // Kinds missing from the table yield "dbl", so GetPrefix never throws on an unknown
            // kind.
            string prefix;

            // Unlike the logging methods, which index Prefixes directly and throw
            // KeyNotFoundException for a kind not in the table.
            return Prefixes.TryGetValue(kind, out prefix) ? prefix : "dbl";
        }

        /// <summary>
        /// Gets the kind.
        /// </summary>
        /// <param name="prefix">The prefix.</param>
        /// <returns>LogTextKind.</returns>
        public static LogTextKind GetKind(string prefix)
        {
            // Matching ignores case. An unknown prefix returns default(LogTextKind), the key of an
            // empty pair, and a null prefix throws inside the lambda.
            return Prefixes.FirstOrDefault(a => a.Value.Equals(prefix, StringComparison.OrdinalIgnoreCase)).Key;
        }

        /// <summary>
        /// Debugs the specified logger.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="kind">The kind.</param>
        /// <param name="text">The text.</param>
        public static void Debug(this ILogger logger, string message, LogTextKind kind, string text)
        {
            // AnyText gets no bracket, so its text starts on the line after the message; any other
            // kind puts "[prefix]" right before the text, for example "[dblsql]SELECT 1".
            var extendedMessage = Environment.NewLine + ((kind == LogTextKind.AnyText) ? "" : "[" + Prefixes[kind] + "]");

            // Null, empty or whitespace-only text adds nothing, not even the line break, so the
            // message is logged as is.
            logger.Debug(message + ((String.IsNullOrWhiteSpace(text)) ? "" : extendedMessage + text));
        }

        /// <summary>
        /// Informations the specified logger.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="kind">The kind.</param>
        /// <param name="text">The text.</param>
        public static void Info(this ILogger logger, string message, LogTextKind kind, string text)
        {
            // Same layout as Debug; a kind missing from Prefixes throws here rather than falling
            // back to "dbl".
            var extendedMessage = Environment.NewLine + ((kind == LogTextKind.AnyText) ? "" : "[" + Prefixes[kind] + "]");

            // Whitespace-only text is dropped, as in Debug.
            logger.Info(message + ((String.IsNullOrWhiteSpace(text)) ? "" : extendedMessage + text));
        }

        /// <summary>
        /// Warnings the specified logger.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="kind">The kind.</param>
        /// <param name="text">The text.</param>
        public static void Warning(this ILogger logger, string message, LogTextKind kind, string text)
        {
            // Same layout as Debug.
            var extendedMessage = Environment.NewLine + ((kind == LogTextKind.AnyText) ? "" : "[" + Prefixes[kind] + "]");

            // Whitespace-only text is dropped, as in Debug.
            logger.Warning(message + ((String.IsNullOrWhiteSpace(text)) ? "" : extendedMessage + text));
        }

        /// <summary>
        /// Errors the specified logger.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="kind">The kind.</param>
        /// <param name="text">The text.</param>
        public static void Error(this ILogger logger, string message, LogTextKind kind, string text)
        {
            // Same layout as Debug.
            var extendedMessage = Environment.NewLine + ((kind == LogTextKind.AnyText) ? "" : "[" + Prefixes[kind] + "]");

            // Whitespace-only text is dropped, as in Debug.
            logger.Error(message + ((String.IsNullOrWhiteSpace(text)) ? "" : extendedMessage + text));
        }

        /// <summary>
        /// Errors the specified logger.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="message">The message.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="kind">The kind.</param>
        /// <param name="text">The text.</param>
        public static void Error(this ILogger logger, string message, Exception exception, LogTextKind kind, string text)
        {
            // Same layout as Debug; the exception goes to the logger separately and is never
            // folded into the text.
            var extendedMessage = Environment.NewLine + ((kind == LogTextKind.AnyText) ? "" : "[" + Prefixes[kind] + "]");

            // The exception is passed even when the text is dropped.
            logger.Error(message + ((String.IsNullOrWhiteSpace(text)) ? "" : extendedMessage + text), exception);
        }
    }
}
