using System;
using System.ComponentModel;

namespace Valnonex.CUSTUtility.Core
{
    public static partial class MetaInfo
    {
        /// <summary>
        /// Typed text
        /// </summary>
        public enum TextKind
        {
            /// <summary>
            /// Any text
            /// </summary>
            [Description("Any text")]
            [PickupInfo("30f03da9-9eff-ed11-90bf-484d7ef04b9c", 10)]
            Text = 0,

            /// <summary>
            /// Text interpreted as ASQL
            /// </summary>
            [Description("ASQL expression")]
            [PickupInfo("31f03da9-9eff-ed11-90bf-484d7ef04b9c", 20)]
            Asql = 1,

            /// <summary>
            /// Text interpreted as SQL
            /// </summary>
            [Description("SQL expression")]
            [PickupInfo("32f03da9-9eff-ed11-90bf-484d7ef04b9c", 30)]
            Sql = 2,

            /// <summary>
            /// Text is an SQL snippet
            /// </summary>
            [Description("SQL snippet")]
            [PickupInfo("33f03da9-9eff-ed11-90bf-484d7ef04b9c", 40)]
            SqlSnippet = 3,

            /// <summary>
            /// Text is a file path
            /// </summary>
            [Description("File path")]
            [PickupInfo("34f03da9-9eff-ed11-90bf-484d7ef04b9c", 50)]
            File = 4,

            /// <summary>
            /// Text is a path of an image file resource
            /// </summary>
            [Description("Image file path")]
            [PickupInfo("35f03da9-9eff-ed11-90bf-484d7ef04b9c", 60)]
            ImageFile = 5,

            /// <summary>
            /// Text is an URL
            /// </summary>
            [Description("URL")]
            [PickupInfo("36f03da9-9eff-ed11-90bf-484d7ef04b9c", 70)]
            Url = 6,

            /// <summary>
            /// Text is an URL of a web image resource
            /// </summary>
            [Description("Image URL")]
            [PickupInfo("37f03da9-9eff-ed11-90bf-484d7ef04b9c", 80)]
            ImageUrl = 7,

            /// <summary>
            /// Text is XML 
            /// </summary>
            [Description("XML")]
            [PickupInfo("38f03da9-9eff-ed11-90bf-484d7ef04b9c", 90)]
            Xml = 8,

            /// <summary>
            /// Text XML snippet
            /// </summary>
            [Description("XML snippet")]
            [PickupInfo("39f03da9-9eff-ed11-90bf-484d7ef04b9c", 100)]
            XmlSnippet = 9,

            /// <summary>
            /// Text is XAML 
            /// </summary>
            [Description("XAML")]
            [PickupInfo("3af03da9-9eff-ed11-90bf-484d7ef04b9c", 110)]
            Xaml = 10,

            /// <summary>
            /// Text is XSLT 
            /// </summary>
            [Description("XSLT")]
            [PickupInfo("3bf03da9-9eff-ed11-90bf-484d7ef04b9c", 120)]
            Xslt = 11,

            /// <summary>
            /// Text is HTML
            /// </summary>
            [Description("HTML")]
            [PickupInfo("3cf03da9-9eff-ed11-90bf-484d7ef04b9c", 130)]
            Html = 12,

            /// <summary>
            /// Text is an HTML snippet
            /// </summary>
            [Description("HTML snippet")]
            [PickupInfo("3df03da9-9eff-ed11-90bf-484d7ef04b9c", 140)]
            HtmlSnippet = 13,

            /// <summary>
            /// Text is an HTML color
            /// </summary>
            [Description("HTML color")]
            [PickupInfo("3ef03da9-9eff-ed11-90bf-484d7ef04b9c", 150)]
            HtmlColor = 14,

            /// <summary>
            /// Text is a CSS style
            /// </summary>
            [Description("CSS")]
            [PickupInfo("3ff03da9-9eff-ed11-90bf-484d7ef04b9c", 160)]
            Css = 15,

            /// <summary>
            /// Text is a CSS snippet
            /// </summary>
            [Description("CSS snippet")]
            [PickupInfo("40f03da9-9eff-ed11-90bf-484d7ef04b9c", 170)]
            CssSnippet = 16,

            /// <summary>
            /// Text is a JSON text
            /// </summary>
            [Description("JSON")]
            [PickupInfo("41f03da9-9eff-ed11-90bf-484d7ef04b9c", 180)]
            Json = 17,

            /// <summary>
            /// Text is JavaScript
            /// </summary>
            [Description("JavaScript")]
            [PickupInfo("42f03da9-9eff-ed11-90bf-484d7ef04b9c", 190)]
            JavaScript = 18,

            /// <summary>
            /// Text is TypeScript
            /// </summary>
            [Description("TypeScript")]
            [PickupInfo("43f03da9-9eff-ed11-90bf-484d7ef04b9c", 200)]
            TypeScript = 19,

            /// <summary>
            /// Text is C#
            /// </summary>
            [Description("C#")]
            [PickupInfo("44f03da9-9eff-ed11-90bf-484d7ef04b9c", 210)]
            Csharp = 20,

            /// <summary>
            /// Text is F#
            /// </summary>
            [Description("F#")]
            [PickupInfo("45f03da9-9eff-ed11-90bf-484d7ef04b9c", 220)]
            Fsharp = 21,

            /// <summary>
            /// Text is VisualBasic.NET
            /// </summary>
            [Description("VB.net")]
            [PickupInfo("46f03da9-9eff-ed11-90bf-484d7ef04b9c", 230)]
            VbNet = 22,

            /// <summary>
            /// Text is PHP
            /// </summary>
            [Description("PHP")]
            [PickupInfo("47f03da9-9eff-ed11-90bf-484d7ef04b9c", 240)]
            Php = 23,

            /// <summary>
            /// Text is PowerShell
            /// </summary>
            [Description("PowerShell")]
            [PickupInfo("48f03da9-9eff-ed11-90bf-484d7ef04b9c", 250)]
            PowerShell = 24,

            /// <summary>
            /// Text is ASPX code
            /// </summary>
            [Description("ASP")]
            [PickupInfo("49f03da9-9eff-ed11-90bf-484d7ef04b9c", 260)]
            Asp = 25,

            /// <summary>
            /// Text is Java code
            /// </summary>
            [Description("Java")]
            [PickupInfo("4af03da9-9eff-ed11-90bf-484d7ef04b9c", 270)]
            Java = 26,

            /// <summary>
            /// Text is a hex color representation without leading HTML '#'
            /// </summary>
            [Description("Hex color")]
            [PickupInfo("4bf03da9-9eff-ed11-90bf-484d7ef04b9c", 280)]
            HexColor = 27,

            /// <summary>
            /// Text is a comma-separated CSV
            /// </summary>
            [Description("CSV")]
            [PickupInfo("4cf03da9-9eff-ed11-90bf-484d7ef04b9c", 290)]
            Csv = 28,

            /// <summary>
            /// Text is LDAP query
            /// </summary>
            [Description("LDAP query")]
            [PickupInfo("4df03da9-9eff-ed11-90bf-484d7ef04b9c", 300)]
            Ldap = 29,

            /// <summary>
            /// Text is E-Mail address
            /// </summary>
            [Description("E-Mail address")]
            [PickupInfo("4ef03da9-9eff-ed11-90bf-484d7ef04b9c", 310)]
            Mail = 30,

            /// <summary>
            /// Text is a phone number
            /// </summary>
            [Description("Phone number")]
            [PickupInfo("4ff03da9-9eff-ed11-90bf-484d7ef04b9c", 320)]
            Phone = 31,

            /// <summary>
            /// Text is a program code
            /// </summary>
            [Description("Programming code")]
            [PickupInfo("50f03da9-9eff-ed11-90bf-484d7ef04b9c", 330)]
            Code = 32,

            /// <summary>
            /// Text is a structured IP string
            /// </summary>
            [Description("IP address as a string")]
            [PickupInfo("51f03da9-9eff-ed11-90bf-484d7ef04b9c", 340)]
            IP = 33,

            /// <summary>
            /// Integer as a string
            /// </summary>
            [Description("Integer value as a string")]
            [PickupInfo("52f03da9-9eff-ed11-90bf-484d7ef04b9c", 350)]
            Int = 34,

            /// <summary>
            /// Floating-point value as a string
            /// </summary>
            [Description("Floating-point value as a string")]
            [PickupInfo("53f03da9-9eff-ed11-90bf-484d7ef04b9c", 360)]
            Real = 35,

            /// <summary>
            /// Text is a structured GUID
            /// </summary>
            [Description("GUID as a string")]
            [PickupInfo("54f03da9-9eff-ed11-90bf-484d7ef04b9c", 370)]
            Guid = 36,

            /// <summary>
            /// Text is a structured auto-number expression
            /// </summary>
            [Description("Auto-numbering value")]
            [PickupInfo("55f03da9-9eff-ed11-90bf-484d7ef04b9c", 380)]
            AutoNumber = 37,

            /// <summary>
            /// Text is a comma-separated list of integers as strings
            /// </summary>
            [Description("Comma-separated list of Integers")]
            [PickupInfo("56f03da9-9eff-ed11-90bf-484d7ef04b9c", 390)]
            IntList = 38,

            /// <summary>
            /// Text is a comma-separated list of integers as strings
            /// </summary>
            [Description("Comma-separated list of Integers for multi-Pickup-selection")]
            [PickupInfo("57f03da9-9eff-ed11-90bf-484d7ef04b9c", 400)]
            PickupList = 39,

            /// <summary>
            /// Text is a comma-separated list of floating-point numbers as strings
            /// </summary>
            [Description("Comma-separated list of floating-point values")]
            [PickupInfo("58f03da9-9eff-ed11-90bf-484d7ef04b9c", 410)]
            RealList = 40,

            /// <summary>
            /// Text is a comma-separated list of GUIDs as strings
            /// </summary>
            [Description("Comma-separated list of GUIDs")]
            [PickupInfo("59f03da9-9eff-ed11-90bf-484d7ef04b9c", 420)]
            GuidList = 41,

            /// <summary>
            /// Text is a comma-separated list of GUIDs as strings, GUIDs in single quotes
            /// </summary>
            [Description("Comma-separated list of quoted GUIDs")]
            [PickupInfo("5af03da9-9eff-ed11-90bf-484d7ef04b9c", 430)]
            QuotedGuidList = 42,

            /// <summary>
            /// Text is a comma-separated list of values
            /// </summary>
            [Description("Comma-separated list of values")]
            [PickupInfo("5bf03da9-9eff-ed11-90bf-484d7ef04b9c", 440)]
            ValueList = 43,

            /// <summary>
            /// Text is a comma-separated list of  ASQL
            /// </summary>
            [Description("Comma-separated list of ASQL-expressions")]
            [PickupInfo("5cf03da9-9eff-ed11-90bf-484d7ef04b9c", 450)]
            AsqlList = 44,

            /// <summary>
            /// Assembly
            /// </summary>
            [Description("Assembly or Code-Namespace")]
            [PickupInfo("5df03da9-9eff-ed11-90bf-484d7ef04b9c", 460)]
            Assembly = 45,

            /// <summary>
            /// Version
            /// </summary>
            [Description("Version")]
            [PickupInfo("5ef03da9-9eff-ed11-90bf-484d7ef04b9c", 470)]
            Version = 46,

            /// <summary>
            /// MIME-Type
            /// </summary>
            [Description("MIME Type")]
            [PickupInfo("5ff03da9-9eff-ed11-90bf-484d7ef04b9c", 480)]
            Mime = 47,

            /// <summary>
            /// File extension
            /// </summary>
            [Description("File Extension")]
            [PickupInfo("60f03da9-9eff-ed11-90bf-484d7ef04b9c", 490)]
            FileExtension = 48,

            /// <summary>
            /// Base64 string
            /// </summary>
            [Description("Base-64 encoded value")]
            [PickupInfo("61f03da9-9eff-ed11-90bf-484d7ef04b9c", 500)]
            Base64 = 49,

            /// <summary>
            /// Type 
            /// </summary>
            [Description("Type name")]
            [PickupInfo("62f03da9-9eff-ed11-90bf-484d7ef04b9c", 510)]
            TypeName = 50,

            /// <summary>
            /// ClassName 
            /// </summary>
            [Description("Class name")]
            [PickupInfo("63f03da9-9eff-ed11-90bf-484d7ef04b9c", 520)]
            ClassName = 51,

            /// <summary>
            /// AttributeName (unqualified)
            /// </summary>
            [Description("Attribute name")]
            [PickupInfo("64f03da9-9eff-ed11-90bf-484d7ef04b9c", 530)]
            AttributeName = 52,

            /// <summary>
            /// Bool
            /// </summary>
            [Description("Boolean value")]
            [PickupInfo("73e01195-c0ff-ed11-90bf-484d7ef04b9c", 540)]
            Bool = 53,

            /// <summary>
            /// Status
            /// </summary>
            [Description("Status value")]
            [PickupInfo("74e01195-c0ff-ed11-90bf-484d7ef04b9c", 550)]
            Status = 54,

            /// <summary>
            /// Unique
            /// </summary>
            [Description("Unique Identifier")]
            [PickupInfo("cfa01a08-77fc-45e7-a5b0-7b8a3cad3f93", 570)]
            Unique = 56,

            /// <summary>
            /// Full address
            /// </summary>
            [Description("Full Address")]
            [PickupInfo("9546834c-46c4-4139-b3c9-429c62951470", 600)]
            AddressFull = 60,

            /// <summary>
            /// Street
            /// </summary>
            [Description("Address Street")]
            [PickupInfo("44d28b57-a2a1-4478-988c-63e046c0c48a", 601)]
            AddressStreet = 61,

            /// <summary>
            /// City
            /// </summary>
            [Description("Address City")]
            [PickupInfo("d78be91d-3bd6-4da2-af5c-67ca426bcf98", 602)]
            AddressCity = 62,

            /// <summary>
            /// State
            /// </summary>
            [Description("Address State/Province")]
            [PickupInfo("d52da3c2-a8f9-4500-858a-469f5e98d178", 603)]
            AddressState = 63,

            /// <summary>
            /// Zip
            /// </summary>
            [Description("Address ZIP/Postal Code")]
            [PickupInfo("b9d4b50e-25f3-459e-8402-d1c428b9cc4f", 604)]
            AddressZip = 64,

            /// <summary>
            /// Country code
            /// </summary>
            [Description("Address Country Code")]
            [PickupInfo("dbb1ad00-da5a-45e9-a5bc-b716a3625e72", 605)]
            AddressCountry = 65,

            /// <summary>
            /// City name for mail-box
            /// </summary>
            [Description("Address Mailbox City")]
            [PickupInfo("a231101f-a9be-4d79-9bcb-04c162dda870", 606)]
            AddressMailboxCity = 66,

            /// <summary>
            /// ZIP/POstal
            /// </summary>
            [Description("Address Mailbox ZIP/Postal Code")]
            [PickupInfo("dd8871ad-4e3e-45f2-ad5e-2161b0a8643d", 607)]
            AddressMailboxZip = 67,

            /// <summary>
            /// Coordinates
            /// </summary>
            [Description("Coordinates")]
            [PickupInfo("7da35cd2-e775-454f-8292-b3cfcb9d8f75", 700)]
            Coordinates = 70,

            /// <summary>
            /// Earth location
            /// </summary>
            [Description("Earth Coordinates")]
            [PickupInfo("5ee182ca-70d1-4763-84db-fa17540294f7", 701)]
            EarthCoordinates = 71
        }
    }
}
