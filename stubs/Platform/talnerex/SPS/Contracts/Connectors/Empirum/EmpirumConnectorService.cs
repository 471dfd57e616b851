// Stand-in for the application platform: the Empirum connector (no connector to an Empirum server is part of this program).
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Stubs.Data;

namespace talnerex.SPS.Contracts.Connectors.Empirum
{
    /// <summary>
    /// Lists the recovery images the table EmpirumRecoveryImage holds for a computer (its fragment ID in ComputerID) and records
    /// each reinstall and recover request in the table EmpirumConnectorRequest (made on first use) instead of sending it.
    /// </summary>
    public class EmpirumConnectorService : IEmpirumService
    {
        public void ReinstallComputerFromTicket(Guid computerId, Guid ticketObjectId, Guid ticketTypeId) =>
            Record("Reinstall", computerId, ticketObjectId, ticketTypeId, null);

        public EasyRecoveryImage[] GetEasyRecoveryImages(Guid computerId)
        {
            if (!SqlDb.TableExists("EmpirumRecoveryImage")) return new EasyRecoveryImage[0];
            return SqlDb.Query("SELECT ImageID, ImageName, ImageDate, LastModified, Partitions, Version FROM EmpirumRecoveryImage WHERE ComputerID = @computer ORDER BY ImageDate",
                    new Dictionary<string, object> { { "@computer", computerId } }).Rows.Cast<DataRow>()
                .Select(r => new EasyRecoveryImage
                {
                    ImageID = r["ImageID"] as string,
                    ImageName = r["ImageName"] as string,
                    ImageDate = r["ImageDate"] is DateTime date ? date : DateTime.MinValue,
                    LastModified = r["LastModified"] is DateTime modified ? modified : DateTime.MinValue,
                    Partitions = r["Partitions"] as string,
                    Version = r["Version"] as string
                }).ToArray();
        }

        public void RecoverComputerFromTicket(Guid computerId, EasyRecoveryImage image, Guid ticketObjectId, Guid ticketTypeId, string password)
        {
            if (image == null) throw new ArgumentException("The computer has no such recovery image.");
            Record("Recover", computerId, ticketObjectId, ticketTypeId, image.ImageID);
        }

        private static void Record(string action, Guid computerId, Guid ticketObjectId, Guid ticketTypeId, string imageId)
        {
            if (!SqlDb.TableExists("EmpirumConnectorRequest"))
                SqlDb.Execute("CREATE TABLE EmpirumConnectorRequest (ID UNIQUEIDENTIFIER COLLATE NOCASE PRIMARY KEY, Action NVARCHAR(20), ComputerID UNIQUEIDENTIFIER COLLATE NOCASE, "
                    + "TicketObjectID UNIQUEIDENTIFIER COLLATE NOCASE, TicketTypeID UNIQUEIDENTIFIER COLLATE NOCASE, ImageID NVARCHAR(100), CreatedDate DATETIME)", null);
            SqlDb.Execute("INSERT INTO EmpirumConnectorRequest (ID, Action, ComputerID, TicketObjectID, TicketTypeID, ImageID, CreatedDate) VALUES (@id, @action, @computer, @ticket, @type, @image, @date)",
                new Dictionary<string, object>
                {
                    { "@id", Guid.NewGuid() }, { "@action", action }, { "@computer", computerId }, { "@ticket", ticketObjectId }, { "@type", ticketTypeId },
                    { "@image", imageId }, { "@date", DateTime.UtcNow }
                });
        }
    }
}
