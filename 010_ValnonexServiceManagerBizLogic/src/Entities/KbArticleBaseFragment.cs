/*
 * Exposes a knowledge-base article's text, type, authorship, revision dates and proposal data as
 * typed properties. Each is read and written under a string key through the DbFragment adapter for
 * the table in TableName. KbArticleRecord pairs this fragment with CommonBaseFragment.
 */
using System;
using Valnonex.Persistence.Contracts;

namespace Valnonex.ServiceManager.BizLogic.Entities
{
    public class KbArticleBaseFragment : DbFragment
    {
        public const string TableName = "SVMKBArticleClassBase";

        public KbArticleBaseFragment()
            : base(TableName)
        { }

        public string Subject
        {
            get { return Adapter.GetValue<string>("Subject"); }
            set { Adapter.SetValue("Subject", value); }
        }

        public int Type
        {
            get { return Adapter.GetValue<int>("Type"); }
            set { Adapter.SetValue("Type", value); }
        }

        /// <summary>
        /// Solution and SolutionText are separate keys, and this Solution key has no HTML suffix.
        /// Setting one leaves the other untouched, so code that writes both must keep them
        /// consistent itself.
        /// </summary>
        public string Solution
        {
            get { return Adapter.GetValue<string>("Solution"); }
            set { Adapter.SetValue("Solution", value); }
        }

        public string SolutionText
        {
            get { return Adapter.GetValue<string>("SolutionText"); }
            set { Adapter.SetValue("SolutionText", value); }
        }

        /// <summary>
        /// LastRevisedOn and CreatedOn are non-nullable; nothing here updates LastRevisedOn or
        /// LastRevisedBy when other properties change.
        /// </summary>
        public DateTime LastRevisedOn
        {
            get { return Adapter.GetValue<DateTime>("LastRevisedOn"); }
            set { Adapter.SetValue("LastRevisedOn", value); }
        }

        public DateTime CreatedOn
        {
            get { return Adapter.GetValue<DateTime>("CreatedOn"); }
            set { Adapter.SetValue("CreatedOn", value); }
        }

        public Guid LastRevisedBy
        {
            get { return Adapter.GetValue<Guid>("LastRevisedBy"); }
            set { Adapter.SetValue("LastRevisedBy", value); }
        }

        public Guid CreatedBy
        {
            get { return Adapter.GetValue<Guid>("CreatedBy"); }
            set { Adapter.SetValue("CreatedBy", value); }
        }

        /// <summary>
        /// The property is ModifiedInUUX, but the key it reads and writes is ModifiedUUX.
        /// </summary>
        public bool ModifiedInUUX
        {
            get { return Adapter.GetValue<bool>("ModifiedUUX"); }
            set { Adapter.SetValue("ModifiedUUX", value); }
        }

        /// <summary>
        /// The three proposal values are nullable, so an article can carry none of them;
        /// ProposalSource and ProposalStatus are raw ints.
        /// </summary>
        public DateTime? ProposalDate
        {
            get { return Adapter.GetValue<DateTime?>("ProposalDate"); }
            set { Adapter.SetValue("ProposalDate", value); }
        }

        public int? ProposalSource
        {
            get { return Adapter.GetValue<int?>("ProposalSource"); }
            set { Adapter.SetValue("ProposalSource", value); }
        }

        public int? ProposalStatus
        {
            get { return Adapter.GetValue<int?>("ProposalStatus"); }
            set { Adapter.SetValue("ProposalStatus", value); }
        }
    }
}
