/*
 * Holds an organization's feature flags as a string-keyed dictionary of deserialized JSON values.
 * The list constructor deserializes each OfflineFeatures value, so the JSON text "true" is stored
 * as a boxed bool. The Can… properties share one pattern: getters read through getBooleanValue and
 * setters pass 1 or 0 to setValue, which stores a bool again. The string indexer and HasFeature
 * read the same entries.
 */
using Models.Enums;
using Models.TypeConverter;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Models.Entities
{
    public class Features : Dictionary<string, object>
    {

        /// <summary>
        /// Dictionary.Add throws if two OfflineFeatures entries share a Name, so the list must have
        /// unique names.
        /// </summary>
        public Features(List<OfflineFeatures> features)
        {
            foreach (OfflineFeatures feature in features)
            {
                // Newtonsoft returns a bool for "true" but a boxed long for "1", so only JSON
                // booleans later read as true.
                this.Add(feature.Name, JsonConvert.DeserializeObject(feature.Value));
            }
        }

        public Features() { }

        // Appearance
        /// <summary>
        /// Whether this organization can use myColorOverride themes
        /// </summary>
        public bool CanUseThemes
        {
            // A missing "themes" key or any non-bool value reads as false.
            get { return getBooleanValue("themes"); }
            // Sends 1 for true and 0 for false; setValue turns this back into a bool, so the
            // getter sees what was set.
            set { setValue("themes", value == true ? 1 : 0); }
        }

        //Permissions
        public bool CanSetPermissions
        {
            get { return getBooleanValue("permissions"); }
            set { setValue("permissions", value == true ? 1 : 0); }
        }

        public bool CanSyncGoogleTasks
        {
            get { return getBooleanValue("googleTasks"); }
            set { setValue("googleTasks", value == true ? 1 : 0); }
        }

        public bool CanSyncGoogleCalendar
        {
            get { return getBooleanValue("googleCalendar"); }
            set { setValue("googleCalendar", value == true ? 1 : 0); }
        }

        public bool CanUseExporters
        {
            get { return getBooleanValue("exporters"); }
            set { setValue("exporters", value == true ? 1 : 0); }
        }

        public bool CanEditAttachments
        {
            get { return getBooleanValue("attachments"); }
            set { setValue("attachments", value == true ? 1 : 0); }
        }

        public bool CanEditSubtasks
        {
            get { return getBooleanValue("subtasks"); }
            set { setValue("subtasks", value == true ? 1 : 0); }
        }

        public bool CanAddComments
        {
            get { return getBooleanValue("comments"); }
            set { setValue("comments", value == true ? 1 : 0); }
        }

        public bool CanRequestUpdate
        {
            get { return getBooleanValue("requestUpdate"); }
            set { setValue("requestUpdate", value == true ? 1 : 0); }
        }

        public bool CanAssignUsers
        {
            get { return getBooleanValue("assignment"); }
            set { setValue("assignment", value == true ? 1 : 0); }
        }

        public bool CanSetCoverImages
        {
            get { return getBooleanValue("coverImages"); }
            set { setValue("coverImages", value == true ? 1 : 0); }
        }

        public bool CanMoveAndDuplicate
        {
            get { return getBooleanValue("moveAndDuplicate"); }
            set { setValue("moveAndDuplicate", value == true ? 1 : 0); }
        }

        public bool CanEditReminders
        {
            get { return getBooleanValue("reminders"); }
            set { setValue("reminders", value == true ? 1 : 0); }
        }

        public bool CanWatchTasks
        {
            get { return getBooleanValue("watching"); }
            set { setValue("watching", value == true ? 1 : 0); }
        }

        public bool CanSetDependencies
        {
            get { return getBooleanValue("dependencies"); }
            set { setValue("dependencies", value == true ? 1 : 0); }
        }

        /// <summary>
        /// Gets a boolean value at the specified key, or whether there is any feature data at the specified key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool getBooleanValue(string key)
        {
            if (this.ContainsKey(key))
            {
                // The value is held as dynamic, but the type test on the next line decides the
                // result, so no dynamic member lookup happens here.
                dynamic t = this[key];
                if ((t is bool))
                {
                    return (bool)t;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Gets an integer value at the specified key, or whether there is any feature data at the specified key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private int getIntValue(string key)
        {
            if (!this.ContainsKey(key))
            {
                return 0;
            }
            else
            {
                int? value = this[key] as int?;
                if (!value.HasValue)
                {
                    return 0;
                }
                else
                {
                    return value.GetValueOrDefault();
                }
            }
        }

        /// <summary>
        /// sets a value at the specified key
        /// </summary>
        /// <param name="key"></param>
        private void setValue(string key, int value)
        {
            this[key] = value == 1;
        }


        /// <summary>
        /// This is the same as calling [feature-name] but allows for passing in a String for the feature name
        /// </summary>
        /// <param name="feature"></param>
        /// <returns></returns>
        public bool HasFeature(String feature)
        {
            return getBooleanValue(feature);
        }

    }
}
