/*
 * Holds a fixed catalogue of Windows run commands, each with a display caption, a kind and one or
 * more command strings. The nested List type adds Add overloads so that the catalogue can be
 * written as a compact collection initializer. A static constructor builds the catalogue once per
 * type initialization and publishes it through two public static fields that point to the same
 * list. Entries that give no kind default to Management. Captions and command strings may repeat
 * across entries, so consumers must expect several matches for the same text.
 */
using System;
using System.Collections.Generic;

namespace Valnonex.CUSTUtility.Core
{
    /// <summary>
    /// Known Windows run commands.
    /// </summary>
    public class WindowsCommand
    {
        /// <summary>
        /// Display text only; it is not a key. "Display Properties" appears twice in the catalogue,
        /// once with "control desktop" and once with "desk.cpl".
        /// </summary>
        public readonly string Caption;
        /// <summary>
        /// Set from the constructor and never changed. The catalogue uses Management, Application,
        /// LegacyManagement and LegacyApplication.
        /// </summary>
        public readonly WindowsCommandKind Kind;
        /// <summary>
        /// Strings as they would be typed into a run prompt: a bare program name ("calc"), a file
        /// name ("desk.cpl", "services.msc"), a command with arguments ("control printers") or an
        /// environment variable ("%temp%"). An entry can carry more than one string, as Device
        /// Manager does.
        /// </summary>
        public readonly string[] Executables;

        /// <summary>
        /// Backing reference checked by the static constructor. After initialization it refers to
        /// the same list instance as KnownCommands.
        /// </summary>
        public static List _knownCommands;
        /// <summary>
        /// The catalogue consumers read. Because it shares its instance with _knownCommands, adding
        /// to or removing from one is visible through the other. Neither field is readonly, so
        /// assigning a new list to one does not change the other.
        /// </summary>
        public static List KnownCommands;

        /// <summary>
        /// Inside WindowsCommand the name List refers to this nested class, not to List&lt;T&gt;.
        /// Its extra Add overloads are what the braces in the static constructor's initializer
        /// call: { "Calculator", "calc" } matches the caption-only overload, and { "Nero",
        /// WindowsCommandKind.Application, "nero" } matches the overload that takes a kind.
        /// </summary>
        public class List : List<WindowsCommand>
        {
            /// <summary>
            /// A command string is always matched as an executable, never as a kind, so any entry
            /// written without a kind gets Management.
            /// </summary>
            public void Add(string caption, params string[] executables)
            {
                // The argument is a WindowsCommand, so this resolves to the inherited
                // List<WindowsCommand>.Add and not back to this overload.
                this.Add(new WindowsCommand(caption, WindowsCommandKind.Management, executables));
            }
            /// <summary>
            /// The kind must come right after the caption. Every string after it goes into the
            /// executables array, e.g. "jpicpl32.cpl" for the first Java Control Panel entry.
            /// </summary>
            public void Add(string caption, WindowsCommandKind kind, params string[] executables)
            {
                this.Add(new WindowsCommand(caption, kind, executables));
            }
        }

        /// <summary>
        /// Same as the three-argument constructor with Kind fixed to Management. Called with only a
        /// caption, it leaves Executables as an empty array.
        /// </summary>
        public WindowsCommand(string caption, params string[] executables)
        {
            Caption = caption;
            Kind = WindowsCommandKind.Management;
            // The array is stored without copying. A caller that passes an existing array, rather
            // than separate arguments, shares that array with this instance.
            Executables = executables;
        }

        /// <summary>
        /// Used by both List.Add overloads, which pass Management explicitly when no kind is given.
        /// </summary>
        public WindowsCommand(string caption, WindowsCommandKind kind, params string[] executables)
        {
            Caption = caption;
            Kind = kind;
            Executables = executables;
        }

        /// <summary>
        /// The runtime runs this once, before the first static member is read or the first instance
        /// is created. It therefore finishes before any code can read KnownCommands.
        /// </summary>
        static WindowsCommand()
        {
            // Local copy of the backing field; the catalogue below is built only when it is still
            // null.
            List knownCommands = _knownCommands;
            if (null == knownCommands)
            {
                // Each entry is one call to a List.Add overload. { "Device Manager",
                // "devmgmt.msc", "hdwwiz.cpl" } becomes one Management command with two
                // executables, and { "Clipboard Viewer", WindowsCommandKind.LegacyManagement,
                // "clipbrd" } sets the kind explicitly. Entries are kept in written order and
                // nothing removes duplicates. "Telnet" and "Telnet Client" both run "telnet", and
                // "gpedit.msc" appears under two captions.
                knownCommands = new List{
                    { "Accessibility Controls", "access.cpl"},
                    { "Accessibility Wizard", "accwiz" },
                    { "Action Center", "wscui.cpl" },
                    { "Active Directory Users and Computers", WindowsCommandKind.Application,"dsa.msc" },
                    { "Add Hardware Wizard", "hdwwiz.cpl" },
                    { "Add/Remove Programs", "appwiz.cpl" },
                    { "Administrative Tools", "control admintools" },
                    { "Adobe Acrobat", WindowsCommandKind.Application,"acrobat" },
                    { "Adobe Bridge", WindowsCommandKind.Application,"bridge" },
                    { "Adobe Designer", WindowsCommandKind.Application,"formdesigner" },
                    { "Adobe Distiller", WindowsCommandKind.Application, "acrodist" },
                    { "Adobe Dreamweaver", WindowsCommandKind.Application, "dreamweaver" },
                    { "Adobe ImageReady", WindowsCommandKind.Application, "imageready" },
                    { "Adobe Photoshop", WindowsCommandKind.Application,"photoshop" },
                    { "Application Data Folder(opens the logged in users)", "%appdata%" },
                    { "Automatic Updates", "wuaucpl.cpl" },
                    { "Backup and Restore", "sdclt.exe" },
                    { "Bluetooth Devices", "bthprops.cpl" },
                    { "Bluetooth Transfer Wizard", "fsquirt" },
                    { "Calculator", "calc" },
                    { "Certificate Manager", "certmgr.msc" },
                    { "Character Map", "charmap" },
                    { "Check Disk Utility", "chkdsk" },
                    { "Clipboard Viewer", WindowsCommandKind.LegacyManagement, "clipbrd" },
                    { "Color Calibration", "dccw.exe" },
                    { "Color Management", "colorcpl.exe" },
                    { "Command Prompt", "cmd" },
                    { "Common Program Files Folder (open)", "%commonprogramfiles%" },
                    { "Compare Files", "comp" },
                    { "Component Services", "dcomcnfg" },
                    { "Computer Management", "compmgmt.msc" },
                    { "Contacts", "wab" },
                    { "Control Panel", "control" },
                    { "Date and Time Properties", "timedate.cpl" },
                    { "DDE Shares", WindowsCommandKind.LegacyManagement, "ddeshare" },
                    { "Devices and Printers", "control printers" },
                    { "Device Manager", "devmgmt.msc", "hdwwiz.cpl" },
                    { "Direct X Control Panel", WindowsCommandKind.Application, "directx.cpl" },
                    { "Direct X Troubleshooter", "dxdiag" },
                    { "Disk Cleanup Utility", "cleanmgr" },
                    { "Disk Defragment", WindowsCommandKind.LegacyManagement, "dfrg.msc" },
                    { "Disk Management", "diskmgmt.msc" },
                    { "Disk Partition Manager", "diskpart" },
                    { "Display Properties", "control desktop" },
                    { "Display Properties", "desk.cpl" },
                    { "Display Properties (XP Appearance Tab Preselected, Windows 8 Personalization > Color and Appearance)", "control color" },
                    { "Display (Scaling)", "DpiScaling.exe" },
                    { "DNS Management Console", WindowsCommandKind.Application, "dnsmgmt.msc" },
                    { "Dr. Watson System Troubleshooting Utility (Now Windows 8)", "drwtsn32" },
                    { "Driver Verifier Utility", "verifier" },
                    { "Ease of Access Center", "utilman" },
                    { "Event Viewer", "eventvwr.msc" },
                    { "Files and Settings Transfer Tool", "migwiz" },
                    { "File Signature Verification Tool", "sigverif" },
                    { "Findfast", WindowsCommandKind.LegacyManagement, "findfast.cpl" },
                    { "Firefox", WindowsCommandKind.Application, "firefox" },
                    { "Folder Sharing Management", "fsmgmt.msc" },
                    { "Folders Properties", WindowsCommandKind.LegacyManagement, "folders" },
                    { "Fonts", "control fonts" },
                    { "Fonts Folder", "fonts" },
                    { "Font Viewer", "fontview" },
                    { "FTP", "ftp" },
                    { "Free Cell Card Game", WindowsCommandKind.Application, "freecell" },
                    { "Gateway Services for Netware", WindowsCommandKind.Application, "nwc.cpl" },
                    { "Game Controllers", "joy.cpl" },
                    { "Group Policy Editor (LOCAL Policy)", "gpedit.msc" },
                    { "Group Policy Management Console (Domain)", "gpmc.msc" },
                    { "Hearts Card Game", WindowsCommandKind.Application, "mshearts" },
                    { "Help and Support", WindowsCommandKind.LegacyManagement, "helpctr" },
                    { "Home Path (display)", "%homepath%" },
                    { "Home Folder / Drive (display)", "%homedrive%" },
                    { "HyperTerminal (if installed (Removed in Windows 7)", "hypertrm" },
                    { "Iexpress Wizard", "iexpress" },
                    { "Import Windows Contacts", "wabmig" },
                    { "Indexing Service", WindowsCommandKind.LegacyManagement, "ciadv.msc" },
                    { "Infrared Port properties (only if device installed)", "Irprops.cpl" },
                    { "Internet Connection Wizard", WindowsCommandKind.LegacyManagement, "icwconn1" },
                    { "Internet Explorer", "iexplore" },
                    { "Internet Information Services", "iis.msc" },
                    { "Internet Properties", "inetcpl.cpl" },
                    { "Internet Setup Wizard", WindowsCommandKind.LegacyManagement, "inetwiz" },
                    { "Java Control Panel", WindowsCommandKind.Application, "jpicpl32.cpl" },
                    { "Java Control Panel", WindowsCommandKind.Application, "javaws" },
                    { "Keyboard Properties", "control keyboard" },
                    { "Local Group Policy Editor", "gpedit.msc" },
                    { "Local Security Policy", "secpol.msc" },
                    { "Local Users and Groups", "lusrmgr.msc" },
                    { "Log on Server (display)", "%logonserver%" },
                    { "Logs You Out Of Windows", "logoff" },
                    { "Malicious Software Removal Tool", "mrt" },
                    { "Microsoft Access", WindowsCommandKind.Application, "msaccess" },
                    { "Microsoft Chat", "winchat" },
                    { "Microsoft Excel", WindowsCommandKind.Application, "excel" },
                    { "Microsoft Frontpage", WindowsCommandKind.Application, "frontpg" },
                    { "Microsoft Mail Post Office", WindowsCommandKind.LegacyApplication, "wgpocpl.cpl" },
                    { "Microsoft Movie Maker", "moviemk" },
                    { "Microsoft Outlook", WindowsCommandKind.Application, "outlook" },
                    { "Microsoft Paint", "mspaint" },
                    { "Microsoft Picture Manager", WindowsCommandKind.Application, "ois" },
                    { "Microsoft Powerpoint", WindowsCommandKind.Application, "powerpnt" },
                    { "Microsoft Word", WindowsCommandKind.Application, "winword" },
                    { "Microsoft Syncronization Tool", "mobsync" },
                    { "Minesweeper Game", WindowsCommandKind.Application, "winmine" },
                    { "Mouse Properties", "control mouse" },
                    { "Mouse Properties", "main.cpl" },
                    { "Narrator Settings", "narrator" },
                    { "Nero", WindowsCommandKind.Application, "nero" },
                    { "Netmeeting", WindowsCommandKind.LegacyManagement, "conf" },
                    { "Network Connections", "control netconnections" },
                    { "Network Connections", "ncpa.cpl" },
                    { "Network Setup Wizard", WindowsCommandKind.LegacyManagement, "netsetup.cpl" },
                    { "Notepad", "notepad" },
                    { "Nview Desktop Manager", WindowsCommandKind.Application, "nvtuicpl.cpl" },
                    { "Object Packager", WindowsCommandKind.LegacyManagement, "packager" },
                    { "ODBC Data Source Administrator", WindowsCommandKind.LegacyManagement, "odbccp32.cpl" },
                    { "On Screen Keyboard", "osk" },
                    { "Opens AC3 Filter", WindowsCommandKind.Application, "ac3filter.cpl" },
                    { "Outlook Express", WindowsCommandKind.LegacyManagement, "msimn" },
                    { "Paint", "pbrush" },
                    { "Password Properties (XP only_", "password.cpl" },
                    { "PCMCIA card properties", WindowsCommandKind.Application, "main.cpl pc card" },
                    { "Pen and Touch", "tabletpc.cpl" },
                    { "People Near Me", "collab.cpl" },
                    { "Performance Monitor", "perfmon.msc" },
                    { "Performance Monitor", "perfmon" },
                    { "Phone and Modem Options", "telephon.cpl" },
                    { "Phone Dialer",  "dialer" },
                    { "Pinball Game", WindowsCommandKind.Application, "pinball" },
                    { "Power Configuration", "powercfg.cpl" },
                    { "Printers and Faxes", "control printers" },
                    { "Printers Folder", WindowsCommandKind.LegacyManagement, "printers" },
                    { "Private Character Editor", "eudcedit" },
                    { "Quicktime", WindowsCommandKind.Application, "quicktime.cpl" },
                    { "Quicktime Player", WindowsCommandKind.Application, "quicktimeplayer" },
                    { "Real Player", WindowsCommandKind.Application, "realplay" },
                    { "Regional Settings", "intl.cpl" },
                    { "Registry Editor", "regedit" },
                    { "Registry Editor", "regedit32" },
                    { "Remote Access Phonebook", "rasphone" },
                    { "Remote Desktop", "mstsc" },
                    { "Removable Storage", WindowsCommandKind.LegacyManagement, "ntmsmgr.msc" },
                    { "Removable Storage Operator Requests", WindowsCommandKind.LegacyManagement, "ntmsoprq.msc" },
                    { "Resultant Set of Policy", "rsop.msc" },
                    { "Set Program Access and Computer Defaults", "computerdefaults.exe" },
                    { "Scan", "wiaacmgr" },
                    { "Scanners and Cameras", WindowsCommandKind.LegacyManagement, "sticpl.cpl" },
                    { "Screen Resolution", "desk.cpl" },
                    { "Scheduled Tasks", "control schedtasks" },
                    { "Security Center", "wscui.cpl" },
                    { "Services", "services.msc" },
                    { "Shared Folders", "fsmgmt.msc" },
                    { "Shuts Down Windows", "shutdown" },
                    { "Sounds and Audio", "mmsys.cpl" },
                    { "Speech Properties", WindowsCommandKind.LegacyManagement, "sapi.cpl" },
                    { "Spider Solitare Card Game", WindowsCommandKind.Application, "spider" },
                    { "SQL Client Configuration", "cliconfg" },
                    { "System Configuration Editor", WindowsCommandKind.LegacyManagement, "sysedit" },
                    { "System Configuration Utility", "msconfig" },
                    { "System Information", "msinfo32" },
                    { "System Management Properties", WindowsCommandKind.LegacyManagement, "smscfg.cpl" },
                    { "System Properties", "sysdm.cpl" },
                    { "System Properties (advanced tab)", "SystemPropertiesAdvanced.exe" },
                    { "System Restore", "rstrui.exe" },
                    { "Task Manager", "taskmgr" },
                    { "Telnet", "telnet" },
                    { "Tempraray Folder", "%temp%" },
                    { "TCP Tester", WindowsCommandKind.LegacyManagement, "tcptest" },
                    { "Telnet Client", "telnet" },
                    { "Tweak UI", WindowsCommandKind.Application, "tweakui" },
                    { "User Accounts", "netplwiz.exe" },
                    { "User Account Management", WindowsCommandKind.LegacyManagement, "nusrmgr.cpl" },
                    { "User Profiles", "%allusersprofiles%" },
                    { "Utility Manager (XP only in later versions Ease of Access Center)", "utilman" },
                    { "User Profile", "%userprofile%" },
                    { "Volume Mixer", "sndvol.exe" },
                    { "Windows Address Book", WindowsCommandKind.LegacyApplication, "wab" },
                    { "Windows 7 File Recovery", WindowsCommandKind.LegacyManagement, "sdclt.exe" },
                    { "Windows Address Book Import Utility", "wabmig" },
                    { "Windows Backup Utility (XP/2003 and earlier)", "ntbackup" },
                    { "Widows Directory", "%windir%" },
                    { "Windows Explorer", "explorer" },
                    { "Windows Features", "optionalfeatures.exe" },
                    { "Windows Firewall", "firewall.cpl" },
                    { "Windows Magnifier", "magnify" },
                    { "Windows Management Infrastructure", "wmimgmt.msc" },
                    { "Windows Management Instrumentation", "wmic" },
                    { "Windows Media Player", "wmplayer" },
                    { "Windows Messenger", WindowsCommandKind.Application, "msmsgs" },
                    { "Windows Messaging", WindowsCommandKind.Application, "mlcfg32.cpl" },
                    { "Windows Picture Import Wizard (XP only – need a camera connecting)", "wiaacmgr" },
                    { "Windows Security Center (XP SP2 only)", "wsciu.cpl" },
                    { "Windows Script Host", "wscript" },
                    { "Windows System Security Tool", "syskey" },
                    { "Windows Update Launches", WindowsCommandKind.LegacyManagement, "wupdmgr" },
                    { "Windows Version", "winver" },
                    { "Windows XP Tour Wizard", WindowsCommandKind.LegacyManagement, "tourstart" },
                    { "Wordpad", "write" },
                  };
                // Stores the newly built list so that the backing field and the public field refer
                // to the same instance.
                _knownCommands = knownCommands;
            }
            // Runs on both paths, so KnownCommands is set whether the list was built here or was
            // already in _knownCommands.
            KnownCommands = knownCommands;
        }
    }
    }
