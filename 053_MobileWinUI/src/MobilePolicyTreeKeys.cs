/*
 * Resource keys for policy tree node names. The MobilePolicyTreeKeys class they sit in has a
 * different name from this file.
 */
namespace Mobile.WinUI
{
	public class MobilePolicyTreeKeys
	{
		public const string MobilePoliciesTopNode = "TreeNode_MobilePoliciesTopNode";
		public const string Policies = "TreeNode_Policies";
		public const string Configurations = "TreeNode_Configurations";
		public const string Users = "TreeNode_Users";
		public const string Groups = "TreeNode_Groups";
		public const string PolicyAssignmentTopNode = "TreeNode_PolicyAssignmentTopNode";
	}
}
