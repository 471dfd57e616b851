/*
 * Reads and writes straight through to a WorkflowVisualStepLocalizedResource, so edits land in the
 * same model object that Model returns. Position, Image and DisplayString raise change
 * notifications when set; edits made through Names do not.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Base;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.Common.VisualizationStep
{
    /// <summary>
    /// One visualization step as edited in the designer: its position, image and its text per
    /// language. DisplayString is the text in the current UI language, else the first one.
    /// </summary>
    public class LocalizedVisualizationStep : ViewModelBase
    {
        private readonly WorkflowVisualStepLocalizedResource _model;

        /// <summary>
        /// A new step gets a fresh random id and default values otherwise.
        /// </summary>
        public LocalizedVisualizationStep()
            : this(new WorkflowVisualStepLocalizedResource { Id = Guid.NewGuid() })
        {
        }

        public LocalizedVisualizationStep(WorkflowVisualStepLocalizedResource model)
        {
            _model = model;
        }

        public WorkflowVisualStepLocalizedResource Model => _model;

        public Guid Id => _model.Id;

        public int Position
        {
            get => _model.Position;
            set
            {
                _model.Position = value;
                RaisePropertyChanged(() => Position);
            }
        }

        public string Image
        {
            get => _model.Image;
            set
            {
                _model.Image = value;
                RaisePropertyChanged(() => Image);
            }
        }

        public IDictionary<int, string> Names => _model.Names;

        public string DisplayString
        {
            get
            {
                if (_model.Names.TryGetValue(CultureInfo.CurrentUICulture.LCID, out string text))
                    return text;
                // Falls back to whichever value the dictionary enumerates first, an order
                // Dictionary does not define; no names at all gives an empty string.
                foreach (string name in _model.Names.Values)
                    return name;
                return string.Empty;
            }
            set
            {
                // Writes only the entry for the current UI language, adding it when missing.
                // Example: with UI LCID 1033 and Names {1031: "Start"}, setting "Begin" leaves
                // both entries.
                _model.Names[CultureInfo.CurrentUICulture.LCID] = value;
                RaisePropertyChanged(() => DisplayString);
            }
        }
    }
}
