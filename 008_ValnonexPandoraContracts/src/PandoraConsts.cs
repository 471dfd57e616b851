/*
 * Fixed Guids shared across the contracts. Administrators is also exposed as a string, and its
 * Guid is parsed from that same string, so both always match.
 */
using System;

namespace Valnonex.Pandora.Contracts
{
    public static class PandoraConsts
    {
        public static readonly Guid Everyone = new Guid("{6167BCDB-9A7D-4736-B215-4218FB64360D}");

        public static readonly string AdministratorsString = "A5D7B682-B211-4D94-A96D-8C57EEDAFDEA";
        public static readonly Guid Administrators = new Guid(AdministratorsString);
        public static readonly Guid BizLayerRole = new Guid("{C94B9FD8-F594-4720-97B2-99A0EDBFC7AA}");
    }
}
