/*
 * Declares the controller calls a computer group details view makes to add a group, edit it or
 * show its definition. Each call returns true on success. Edit and selection take the group by ref
 * so the controller can replace it, while add returns a new group through out.
 */
namespace com.CyviVia.ManagementSuite.SLM.Console.View.DelegateInterfaces
{
	public interface IComputerGroupDetailsViewDelegate
    {
        //************************************************************
        //  Behavior
        //************************************************************

        /**
         * Edits the computer group based on the user input
         * @param productGroup: computer group model
         * @returns: trus or false based on result on success or failure of editing the computer group
         * */
        bool EditComputerGroup(ref Model.FullComputerGroup productGroup);


        /**
         * Adds the computer group based on user input
         * @param Model.ComputerGroup productGroup: computer group model
         * @returns: true on success
         * */
        bool AddComputerGroup(out Model.FullComputerGroup productGroup);


        /**
         * Shows the group definition for the computer group selected by the user
         * @param productGroup: computer group model
         * @returns: true on success and false on failure
         * */
        bool SelectGroupDefinition(ref Model.FullComputerGroup productGroup);
    }
}
