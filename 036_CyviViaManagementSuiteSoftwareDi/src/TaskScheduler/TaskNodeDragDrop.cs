/*
 * Adds dropped or pasted items to one Task as targets. GetDropEffect picks the cursor effect: UDD
 * data gives Move, Dirman data or suitable console nodes give Copy, and active or target-less
 * tasks give None. AddDraggedNodes tries the sources in a fixed order (Dirman data, then UDD
 * machine ids, then the console node collection) and stops at the first one that applies. It shows
 * any exception in ErrorForm instead of throwing, and leaves saving the task to the caller.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using CyviVia.ManagementSuite.SoftwareDistribution.WinUI.Errors;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

using CyviVia.ManagementSuite.WinConsole;
using CyviVia.ManagementSuite.WinConsole.Groups;
using CyviVia.ManagementSuite.WinConsole.Queries;


namespace CyviVia.ManagementSuite.SoftwareDistribution.WinUI.TaskScheduler
{	
	/// <summary>
	/// Names of the custom data formats that drag sources place on the data object.
	/// </summary>
	public class ClipFormats
	{
		public const string NetmapMachine			= "LDWM_NETMAP_CHILD_OBJECT_ID";
		public const string NetmapGroup				= "DEVICE_GROUP_ID";
		public const string DirmanUserMachine		= "DATABASE_USER_ID";
		public const string DirmanQuery				= "DATABASE_QUERY_ID";
		public const string Udd						= "UNMANAGED_NODES2";
	}

	public class TaskNodeDragDrop
	{
		protected Task					_task					= null;
		
		public TaskNodeDragDrop( Task task )
		{
			_task = task;
		}

		#region UDD machine add methods
		protected bool IsValidUddDrop( DragEventArgs e )
		{
			if( e != null && e.Data.GetDataPresent( ClipFormats.Udd ) )
			{
				// UDD items are accepted only for client-config, advance-agent and
				// restore-client-records tasks. A null e, as in clipboard paste, never qualifies.
				if( _task.IsClientConfig || _task.IsAdvanceAgent || _task.IsRestoreClientRecords )
					return true;
			}
			return false;
		}

		protected int AddItemsFromUdd( DragEventArgs e )
		{
			if( IsValidUddDrop( e ) )
			{
				// The UDD data is expected to be an ArrayList of int ids. The returned count lets
				// the caller fall back to the node collection when it is 0.
				ArrayList items = e.Data.GetData( ClipFormats.Udd ) as ArrayList;
				_task.AddUddMachines( (int[])items.ToArray( typeof( int ) ) );
				return items.Count;
			}
			return 0;
		}

		#endregion

		#region Winconsole machine/group/query add methods
		protected int AddItemsFromNodeCollection( TreeListNodeCollection nodes )
		{
            int count = 0;
			// Validity is judged from the node kinds, mainly the first node, before any target is
			// added.
			if( nodes == null || nodes.Count == 0 || !IsValidWinConsoleDrop( _task,nodes ) )
				return count;

			// Start with an empty list, add groups as they are encountered
			ArrayList items = new ArrayList( nodes.Count );
			// Computers and target nodes are collected into one AddMachines call, while groups and
			// queries are targeted one at a time. For example, 2 computers, 1 group and 1 query
			// give 1 + 1 + 2 = 4.
			foreach( TreeListNode node in nodes )
			{
				if( node is Computer )
				{
					items.Add( node.ID );
				}
				else if( node is DeviceGroup )
				{
					_task.TargetDeviceGroup( ( node as DeviceGroup ).ID );
					++count;
				}
				else if( node is TargetNode )
				{
					TargetNode targetNode = node as TargetNode;
					// Target nodes whose ObjId is 0 are skipped.
					if( targetNode.Target.ObjId != 0 )
					{
						items.Add( targetNode.Target.ObjId );
					}
				}
				else if( node is Query )
				{
					_task.TargetDbQuery( ( node as Query ).ID );
					++count;
				}
			}
			
			if( items.Count > 0 )
			{
				_task.AddMachines( (int[])items.ToArray( typeof( int ) ) );
				count += items.Count;
			}

            return count;
		}
		#endregion

		#region Dirman item add methods
		protected bool IsValidDirmanDrop( DragEventArgs e )
		{
			return ( e != null &&
				(  e.Data.GetDataPresent( ClipFormats.DirmanUserMachine ) ||
				   e.Data.GetDataPresent( ClipFormats.DirmanQuery ) ) );
		}

        protected bool AddItemsFromDirman( DragEventArgs e )
		{
			if( IsValidDirmanDrop( e ) )
			{
                // The user/machine format is read before the query format, and the stream goes to
                // AddLdapObjects as is.
                MemoryStream memStream = e.Data.GetData(ClipFormats.DirmanUserMachine) as MemoryStream;
                if (memStream == null)
                {
                    memStream = e.Data.GetData(ClipFormats.DirmanQuery) as MemoryStream;
                }

                if (memStream != null)
                {
                    _task.AddLdapObjects(memStream);
                }
                // True whenever a Dirman format is present, even if no stream was read, so
                // AddDraggedNodes does not go on to other sources.
                return true;
            }

            return false;
        }
        #endregion


        public void AddDraggedNodes(DragEventArgs e, TreeListNodeCollection nodes)
        {
            try
            {
                if ( AddItemsFromDirman(e) == true )
                {
                    return;
                }

                if ( AddItemsFromUdd(e) == 0 )
                {
                    AddItemsFromNodeCollection(nodes);
                }
            }
			catch( Exception ex )
			{
				ErrorForm.ShowError( ex, ex.Message );
			}
		}

		// Check the WC treelistnodes to see what allowable drop types there are
		public static bool IsValidWinConsoleDrop( Task task, TreeListNodeCollection nodes )
		{
			// The drop kind is decided by the first node. Machine queries are accepted, other
			// query types are not, and a list of target nodes is accepted if any of them has a
			// nonzero ObjId.
			if( nodes == null || nodes.Count == 0 )
				return false;

			if( nodes[0] is Computer )
				return true;

			if( nodes[0] is Query )
			{
				Query query = (Query)nodes[0];
				if( query.Type == QueryType.Machine )
					return true;
				return false;
			}
			if( nodes[0] is DeviceGroup )
			{
				return true;
			}
            if( nodes[ 0 ] is TargetNode )
            {
                foreach( TreeListNode node in nodes )
                {
                    if( node is TargetNode && ( (TargetNode)node ).Target.ObjId != 0 )
                        return true;
                }
            }
			return false;
		}

		public DragDropEffects GetDropEffect( DragEventArgs e, TreeListNodeCollection nodes )
		{
			// If task is active don't allow drop.
			// If task can't have targets don't allow drop.
			if( _task.IsActive() || !_task.TargetsRequired() )
				return DragDropEffects.None;

			// UDD data is checked before Dirman data and console nodes, matching the order in
			// which AddDraggedNodes consumes them.
			if( IsValidUddDrop( e ) )
				 return DragDropEffects.Move;

			if( IsValidDirmanDrop( e ) )
			{
                if (e.Data.GetDataPresent( ClipFormats.DirmanUserMachine ) )
					return DragDropEffects.Copy;
				if( e.Data.GetDataPresent( ClipFormats.DirmanQuery ) )
					return DragDropEffects.Copy;
			}
			else if( nodes != null && nodes.Count > 0 && IsValidWinConsoleDrop( _task, nodes ) )
			{
				return DragDropEffects.Copy;
			}
			return DragDropEffects.None;
		}
	}
}
