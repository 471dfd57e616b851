/*
 * Base exception for component errors that carries the component id, name, details and a
 * not-actual flag. Message joins the localized base message and Details with ". ", so "Failed" and
 * "x" give "Failed. x".
 */
using System;
using System.Linq;
using talnerex.SPS.Portal;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public class ComponentException : LocalizedException
    {
        public ComponentException()
        {
        }

        public ComponentException(string message) : base(message)
        {
        }

        #region properties

        public Guid ComponentId { get; set; }

        public string ComponentName { get; set; }

        public string Details { get; set; }

        public bool ComponentIsNotActual { get; set; }

        #endregion

        public override string Message
        {
            // A null Details is joined as empty text, so the message then ends with the separator.
            get { return string.Join(". ", base.Message, Details); }
        }
    }
}
