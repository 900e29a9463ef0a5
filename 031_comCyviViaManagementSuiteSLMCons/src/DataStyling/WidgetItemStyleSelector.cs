/*
 * Chooses a list row style from the bound item's kind and origin, using three styles supplied
 * through properties. Super groups always get SuperGroupStyle. Groups and element slices get
 * AutomaticEntityStyle or CustomEntityStyle from their group type or provenance, and unknown
 * values fall back to the automatic style. Items of any other type get null, which means no style
 * is chosen for them.
 */
using System.Windows.Controls;

namespace com.CyviVia.ManagementSuite.SLM.Console.View.DataStyling
{
    /**
    * Class for handling different types of list view items
    */
    public class WidgetItemStyleSelector : StyleSelector
    {
        public System.Windows.Style SuperGroupStyle { get; set; }
        public System.Windows.Style AutomaticEntityStyle { get; set; }
        public System.Windows.Style CustomEntityStyle { get; set; }

        /**
        * Method that returns the style according to the select object
        * @param inItem: the model
        * @param container: the list view item that the model will be attached to
        * @returns: style object
        */
        public override System.Windows.Style SelectStyle(object inItem, System.Windows.DependencyObject container)
        {
            System.Windows.Style retval = null;

            // An item implementing both ISuperGroup and IGroup is styled as a super group, because
            // that check runs first.
            System.Type inputType = inItem.GetType();

            if (typeof(Model.ISuperGroup).IsAssignableFrom(inputType))
            {
                retval = SelectStyleForSuperGroup(inItem as Model.ISuperGroup);
            }
            else if (typeof(Model.IGroup).IsAssignableFrom(inputType))
            {
                retval = SelectStyleForGroup(inItem as Model.IGroup);
            }
            else if (typeof(global::Slices.IElementSlice).IsAssignableFrom(inputType))
            {
                retval = SelectStyleForElementSlice(inItem as global::Slices.IElementSlice);
            }

            return retval;
        }
        
        /**
        * Method that returns the style for a super group
        * @param inSuperGroup: super group (innovation) model
        * @returns: selected style
        */
        private System.Windows.Style SelectStyleForSuperGroup(Model.ISuperGroup inSuperGroup)
        {
            return SuperGroupStyle;
        }

        /**
        * Method that returns the style for a group
        * @param inGroup: group (product/license) model
        * @returns: selected style
        */
        private System.Windows.Style SelectStyleForGroup(Model.IGroup inGroup)
        {
            System.Windows.Style retval;

            if (inGroup.GroupType == Model.GroupTypeEnum.AUTOMATIC)
            {
                //Distinguish between aliased product groups and actual automatic groups.
                if (inGroup is Model.ProductGroup && (inGroup as Model.ProductGroup).IsAlias)
                {
                    // Aliases get the custom look even though their group type is AUTOMATIC.
                    retval = CustomEntityStyle;
                }
                else
                {
                    retval = AutomaticEntityStyle;
                }
            }
            else if (Model.GroupTypeEnum.CUSTOM == inGroup.GroupType)
            {
                retval = CustomEntityStyle;
            }
            else
            {
                // Any group type other than AUTOMATIC or CUSTOM falls back to the automatic style.
                retval = AutomaticEntityStyle;
            }

            return retval;
        }

        /**
        * Method that returns the selected style for the element slice
        * @param inElementSlice: element slice whose style we want to return
        * @returns: selected style
        */
        private System.Windows.Style SelectStyleForElementSlice(global::Slices.IElementSlice inElementSlice)
        {
            System.Windows.Style retval = null;

            // Provenance picks the style the same way group type does for groups, but slices have
            // no alias case.
            if (inElementSlice.Provenance == global::Slices.ProvenanceEnum.PRODUCT_PROVENACE_AUTO)
            {
                retval = AutomaticEntityStyle;
            }
            else if (global::Slices.ProvenanceEnum.PRODUCT_PROVENACE_CUSTOM == inElementSlice.Provenance)
            {
                retval = CustomEntityStyle;
            }
            else
            {
                // Provenance values other than auto and custom fall back to the automatic style.
                retval = AutomaticEntityStyle;
            }

            return retval;
        }
    }
}
