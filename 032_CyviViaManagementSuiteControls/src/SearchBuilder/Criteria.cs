/*
 * Describes one searchable field: its label, its database field id, its type, and the conditions
 * and values a search on it may use. Setting FieldType rebuilds ValidConditions from a fixed table
 * and creates new Condition objects on each rebuild. ValidValues is left for the caller to fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyviVia.ManagementSuite.Controls.SearchBuilder;

namespace CyviVia.ManagementSuite.Controls.SearchBuilder
{
    public class Criteria
    {
        /// <summary>
        /// Gets/Sets the DisplayName of the Criteria.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets/Sets the Database field for this Criteria
        /// </summary>
        public string DBFieldId { get; set; }

        /// <summary>
        /// Stores the FieldType
        /// </summary>
        private string fieldType;

        /// <summary>
        /// Gets/Sets the FieldType of the Criteria. FieldType is used to build a list of
        /// ValidConditions.
        /// </summary>
        public string FieldType
        {
            get { return fieldType; }
            set
            {
                fieldType = value;
                // Lowercased so that "DateTime" and "datetime" both match FIELDTYPE_DATETIME; the
                // getter returns the lowercased form.
                fieldType = fieldType.ToLower();
                //Build up the ValidConditions list based on the FieldType
                validConditions.Clear();
                // Clears and refills the list object held at that moment, including one assigned
                // through ValidConditions, so assign a custom list after FieldType, not before. An
                // unknown type leaves the list empty. Example: "DateTime" gives seven conditions
                // from Is to IsBetween; "int" gives only Is and IsNot.
                switch (fieldType)
                {
                    case Constants.FIELDTYPE_STRING:
                        {
                            validConditions.Add(new Condition(Condition.ConditionType.Contains));
                            validConditions.Add(new Condition(Condition.ConditionType.StartsWith));
                            validConditions.Add(new Condition(Condition.ConditionType.EndsWith));
                            validConditions.Add(new Condition(Condition.ConditionType.Is));
                            validConditions.Add(new Condition(Condition.ConditionType.IsNot));
                            validConditions.Add(new Condition(Condition.ConditionType.DoesNotContain));
                            break;
                        }

                    case Constants.FIELDTYPE_INT:
                        {
                            validConditions.Add(new Condition(Condition.ConditionType.Is));
                            validConditions.Add(new Condition(Condition.ConditionType.IsNot));
                            break;
                        }

                    case Constants.FIELDTYPE_BOOL:
                        {
                            validConditions.Add(new Condition(Condition.ConditionType.Is));
                            validConditions.Add(new Condition(Condition.ConditionType.IsNot));
                            break;
                        }

                    case Constants.FIELDTYPE_DATETIME:
                        {
                            validConditions.Add(new Condition(Condition.ConditionType.Is));
                            validConditions.Add(new Condition(Condition.ConditionType.IsNot));
                            validConditions.Add(new Condition(Condition.ConditionType.IsBefore));
                            validConditions.Add(new Condition(Condition.ConditionType.IsAfter));
                            validConditions.Add(new Condition(Condition.ConditionType.IsInTheLast));
                            validConditions.Add(new Condition(Condition.ConditionType.IsNotInTheLast)); 
                            validConditions.Add(new Condition(Condition.ConditionType.IsBetween));
                            break;
                        }

                    case Constants.FIELDTYPE_ENUM:
                        {
                            validConditions.Add(new Condition(Condition.ConditionType.Is));
                            validConditions.Add(new Condition(Condition.ConditionType.IsNot));
                            break;
                        }
                }

            }
        }

        /// <summary>
        /// Gets/Sets the list of ValidConditions for this Criteria
        /// </summary>
        private List<Condition> validConditions = new List<Condition>();
        /// <summary>
        /// Can be replaced wholesale; the replacement becomes the list that the next FieldType set
        /// clears and refills.
        /// </summary>
        public List<Condition> ValidConditions
        {
            get { return validConditions; }
            set { validConditions = value; }
        }

        /// <summary>
        /// Gets/Sets the list of ValidValues for this Criteria
        /// </summary>
        private List<SearchValue> validValues = new List<SearchValue>();
        /// <summary>
        /// FieldType never touches this list; it stays empty unless the caller adds entries or
        /// assigns a list.
        /// </summary>
        public List<SearchValue> ValidValues
        {
            get { return validValues; }
            set { validValues = value; }
        }
    }
}
