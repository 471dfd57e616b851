/*
 * Holds a user's profile, contact details, role names, currency, language and customization
 * settings.
 */
using Newtonsoft.Json;
using System;

namespace Valnonex.Pandora.Contracts
{
    public class UserInfo
    {
        public Guid Id { get; set; }

        public Guid ObjectID { get; set; }

        public int State { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Photo { get; set; }

        public string Phone { get; set; }

        public string[] InvariantRoleNames { get; set; }

        public string Currency { get; set; }

        public string Email { get; set; }

        public Guid LanguageId { get; set; }

        public string NotificationSoundPath { get; set; }

        /// <summary>
        /// Both mode flags are read from CustomizationSettings and are false when it is null; they
        /// have no setters, so they cannot be assigned directly.
        /// </summary>
        public bool IsDevMode => CustomizationSettings?.IsDevMode ?? false;

        public bool IsAdmin { get; set; }

        public bool IsCustomizationMode => CustomizationSettings?.IsCustomizationMode ?? false;

        public Guid? ProfileDialogId { get; set; }

        /// <summary>
        /// Newtonsoft.Json skips Properties, so this dictionary is neither written nor read when
        /// the object is serialized.
        /// </summary>
        [JsonIgnore]
        public System.Collections.Generic.IDictionary<string, string> Properties { get; set; }

        public CustomizationSettings CustomizationSettings { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? LastActivityDate { get; set; }

        public string UserType { get; set; }

    }
}
