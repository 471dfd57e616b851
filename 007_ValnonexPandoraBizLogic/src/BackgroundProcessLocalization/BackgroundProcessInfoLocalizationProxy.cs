/*
 * Wraps a BackgroundProcessInfo so that its OperationName and StatusDetails are localized lazily,
 * on first read, rather than when the copy is made. The constructor copies the other members from
 * the source, then gives each of the two text properties its own OneTimeLocalizer holding the raw
 * source text. Localization runs at most once per property; a write replaces the value and turns
 * localization off, and a source whose IsLocalizable is false keeps its raw text.
 */
using System;
using Valnonex.Contracts.Common;

namespace Valnonex.Pandora.BizLogic.BackgroundProcessLocalization
{
    /// <summary>
    /// Class for lazy localization if backgorund process infor requested
    /// </summary>
    public sealed class BackgroundProcessInfoLocalizationProxy
        : BackgroundProcessInfo
    {
        private OneTimeLocalizer StatusDetailsLocalizer
        {
            get;
            set;
        }

        private OneTimeLocalizer OperationNameLocalizer
        {
            get;
            set;
        }

        public override string OperationName
        {
            get => OperationNameLocalizer.Value;
            set => OperationNameLocalizer.Value = value;
        }

        public override string StatusDetails
        {
            get => StatusDetailsLocalizer.Value;
            set => StatusDetailsLocalizer.Value = value;
        }

        public BackgroundProcessInfoLocalizationProxy(
            BackgroundProcessInfo source,
            IStringLocalizer stringLocalizer)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (stringLocalizer == null)
            {
                throw new ArgumentNullException(nameof(stringLocalizer));
            }

            // The two text properties are left out of CopyMembers because their getters and
            // setters go through the localizers created next.
            CopyMembers(source);
            OperationNameLocalizer =
                new OneTimeLocalizer(stringLocalizer, source.OperationName, !source.IsLocalizable);
            StatusDetailsLocalizer =
                new OneTimeLocalizer(stringLocalizer, source.StatusDetails, !source.IsLocalizable);
        }

        private void CopyMembers(BackgroundProcessInfo source)
        {
            Id = source.Id;
            StartTime = source.StartTime;
            FinishTime = source.FinishTime;
            InitiatedBy = source.InitiatedBy;
            Progress = source.Progress;
            Cancelable = source.Cancelable;
            CancellationUrl = source.CancellationUrl;
            OperationStatus = source.OperationStatus;
            IsExternal = source.IsExternal;
            Data = source.Data;
            IsLocalizable = source.IsLocalizable;
            Type = source.Type;
            MessageData = source.MessageData;
        }

        /// <summary>
        /// Caches one string: while _localizationDisabled is false, _value has not been produced
        /// yet and the first read fills it from LocalizeString(_initialValue).
        /// </summary>
        private class OneTimeLocalizer
        {
            private readonly IStringLocalizer _stringLocalizer;
            private readonly string _initialValue;
            private string _value;
            private bool _localizationDisabled;

            public string Value
            {
                get
                {
                    if (!_localizationDisabled)
                    {
                        _value = _stringLocalizer.LocalizeString(_initialValue);
                        // Set after the first call so later reads return the cached text without
                        // calling the localizer again.
                        _localizationDisabled = true;
                    }

                    return _value;
                }
                set
                {
                    _value = value;
                    // An explicit write wins over the source text, so a later read never localizes
                    // the old initial value.
                    _localizationDisabled = true;
                }
            }

            public OneTimeLocalizer(IStringLocalizer stringLocalizer, string initialValue,
                bool localizationDisabled = false)
            {
                _stringLocalizer = stringLocalizer;
                _initialValue = initialValue;
                _localizationDisabled = localizationDisabled;

                // With localization disabled the raw initial value becomes the cached value up
                // front, so reads never call the localizer.
                if (_localizationDisabled)
                {
                    Value = _initialValue;
                }
            }
        }
    }
}
