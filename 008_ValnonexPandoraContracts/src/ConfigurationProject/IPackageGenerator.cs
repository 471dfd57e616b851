/*
 * Declares package generation for a project object, which returns the package as bytes and its
 * name through an out parameter, plus a lookup of ExternalReference conflicts for the same project
 * id.
 */
using System;
using System.Collections.Generic;
using global::Valnonex.Pandora.Contracts.Export;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public interface IPackageGenerator
    {
        byte[] Generate(Guid projectObjectId, bool generateReleasePackage, bool increaseMajor, bool increaseMinor, out string packageName);

        IEnumerable<ExternalReference> GetConflicts(Guid projectObjectId);
    }
}
