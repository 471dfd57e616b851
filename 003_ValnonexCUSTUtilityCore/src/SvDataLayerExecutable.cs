/*
 * Names an external program to launch and, through Resolve, tries to replace its plain call name
 * with a full path. Resolve looks Call up in KnownExecutables. For the Teams kind it reads the
 * default value of an App Paths registry key under HKEY_LOCAL_MACHINE and stores a non-blank path
 * in ResolvedCall. ExecutableCall then passes ResolvedCall and Call to CoalesceW.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using talnerex.SPS.DataLayer.Query;
using talnerex.SPS.DataLayer.Schema.Internal;

namespace Valnonex.CUSTUtility.Core
{
    public class SvDataLayerExecutable
    {
        public string Name;
        public string Call;
        public string ResolvedCall;
        public string Message;

        public string ExecutableCall => Strings.CoalesceW(ResolvedCall, Call);

        /// <summary>
        /// Keys match case-insensitively, so "Teams.EXE" hits the same entry as "teams.exe".
        /// </summary>
        public static SortedList<string, KnownExecutableKind> KnownExecutables = new SortedList<string, KnownExecutableKind>(StringComparer.OrdinalIgnoreCase)
        {
            {"ms-teams.exe", KnownExecutableKind.Teams},
            {"teams.exe", KnownExecutableKind.Teams},
            {"ms-teams", KnownExecutableKind.Teams},
            {"teams", KnownExecutableKind.Teams},
        };

        public void Resolve()
        {
            try
            {
                // An unknown name leaves ResolvedCall untouched. A null Call makes TryGetValue
                // throw, and the outer catch swallows it.
                if (KnownExecutables.TryGetValue(Call, out KnownExecutableKind kind))
                {
                    switch (kind)
                    {
                        case KnownExecutableKind.Teams:
                            try
                            {
                                var reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\ms-teams.exe");
                                if (reg != null)
                                {
                                    var path = Convert.ToString(reg.GetValue(""), CultureInfo.InvariantCulture);
                                    if (!string.IsNullOrWhiteSpace(path)) ResolvedCall = path;
                                    reg.Close();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Registry failures end up in Message instead of propagating, and
                                // ResolvedCall keeps its earlier value.
                                Message = "Teams path could not be resolved. " + ex.Message;
                            }

                            break;
                    }
                }
            }
            catch (Exception)
            {
                // ignore errors
            }
        }

        public enum KnownExecutableKind
        {
            None,
            Teams
        }
    }
}
