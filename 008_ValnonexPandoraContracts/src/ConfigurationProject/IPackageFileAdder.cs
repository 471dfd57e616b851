/*
 * Declares adding a configuration project's files to the archive that the IArchiveCreator argument
 * builds.
 */
namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public interface IPackageFileAdder 
    {
        void AddFiles(ConfigurationProject project, IArchiveCreator archiveCreator);
    }
}
