/*
 * Supplies an ASQL editor with completion, parsing and verification providers, and holds the
 * editor's source state. The constructor creates all three providers once. Completion and
 * verification share a single SchemaMetadataProvider instance, while parsing gets its own default
 * provider. After construction, only ExpressionSourceState can change, and it raises a
 * notification only when the assigned value differs.
 */
using Valnonex.Data.Asql;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;
using Valnonex.WPF.Controls.Asql;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Asql
{
    public sealed class AsqlEditorViewModel : ContentViewModel
    {
        private readonly IAsqlCompletitionProvider _completitionProvider;
        private readonly IAsqlParsingProvider _parsingProvider;
        private readonly IAsqlVerificationProvider _verificationProvider;

        private AsqlEditorSourceState _expressionSourceState;

        public AsqlEditorViewModel()
        {
            // One metadata instance goes to both completion and verification, so suggestions and
            // checks read the same schema source.
            var asqlMetadataProvider = new SchemaMetadataProvider();
            _completitionProvider = new DefaultCompletitionProvider(asqlMetadataProvider);
            _parsingProvider = new DefaultParsingProvider();
            _verificationProvider = new DefaultVerificationProvider(asqlMetadataProvider);

            RaisePropertyChanged(() => CompletitionProvider);
            RaisePropertyChanged(() => ParsingProvider);
            RaisePropertyChanged(() => VerificationProvider);
        }

        /// <summary>
        /// The provider fields are readonly, so these getters return the same instances for the
        /// object's lifetime.
        /// </summary>
        public IAsqlCompletitionProvider CompletitionProvider
        {
            get { return _completitionProvider; }
        }

        public IAsqlParsingProvider ParsingProvider
        {
            get { return _parsingProvider; }
        }

        public IAsqlVerificationProvider VerificationProvider
        {
            get { return _verificationProvider; }
        }

        public AsqlEditorSourceState ExpressionSourceState
        {
            // The getter is private, so a binding can write the state but outside code cannot read
            // it.
            private get { return _expressionSourceState; }
            set
            {
                // Assigning the value already held returns early and raises no change
                // notification.
                if (_expressionSourceState == value) return;
                _expressionSourceState = value;
                RaisePropertyChanged(() => ExpressionSourceState);
            }
        }
    }
}
