// Stand-in for the application platform: names the validator that checks an action before it runs.
using System;

namespace talnerex.SPS.BizLayer.Client.Tasks.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ActionValidatorAttribute : Attribute
    {
        public ActionValidatorAttribute(Type validatorType)
        {
            ValidatorType = validatorType;
        }

        public Type ValidatorType { get; }
    }
}
