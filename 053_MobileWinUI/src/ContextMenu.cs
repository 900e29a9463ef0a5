/*
 * For machines of a mobile type, this marks the machine manageable, disables the inventory scan
 * item and appends the device's own commands to its console context menu. Only the first
 * ContextMenu constructed attaches the handler to the static Computer.AddingContextMenus event.
 * The handler asks the mobile web service for the device record of the computer's ID. It wraps
 * that record in a DeviceListNode, lets the node fill a scratch menu, and copies those items into
 * the menu being built.
 */
using System;
using CyviVia.ManagementSuite.WinConsole;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Diagnostics;
using Mobile.Public;

namespace Mobile.WinUI
{
	public class ContextMenu
	{
		/// <summary>
		/// This flag is static and shared by all instances, so later instances never add a second
		/// subscription and never log the construction message.
		/// </summary>
		public static bool haveAddedContextMenu = false;
		private Framework.IMobileServices _mobileServices;
		private ILog _log = LogForNet.GetLogger("Mobile.ContextMenu");

		public ContextMenu()
		{
			if (!haveAddedContextMenu)
			{
				haveAddedContextMenu = true;
				Computer.AddingContextMenus += new Computer.AddContextMenusHandler
					(Computer_AddingContextMenus);
				_log.InfoFormat("Constructing {0}.ContextMenu", ToString());
			}

			_mobileServices = Framework.MobileServices.GetInstance();
		}

		private void Computer_AddingContextMenus(object sender, WinConsoleContextMenu menu)
		{
			try 
			{
				Computer cs = sender as Computer;

				if (Mobile.Public.Device.IsMobileType(cs.Type))
				{
					cs.Status |= ComputerStatus.Manageable;

					// You can't do an inventory scan on mobile devices
					foreach (WinConsoleMenuItem item in menu.WinConsoleMenuItems )
					{
						// The item is matched by its name and stays in the menu, greyed out.
						if( item.Name  == "MenuItem.InventoryScan")
						{
							((MenuItem)(item)).Enabled = false;
						}
					}

					HandleAddingWipeMenus(menu, cs);
				}
			}
			catch (Exception ex)
			{
				_log.FatalFormat("AddingContextMenus failed : {0}",ex.ToString());
                // The exception is rethrown after logging, with its stack trace kept, so the
                // failure still reaches whoever raised the event.
                throw;
 			}
		}

		private void HandleAddingWipeMenus(WinConsoleContextMenu actualMenu, Computer cs)
		{
			Framework.IMobileServices mobileServices = Framework.MobileServices.GetInstance();
			Public.DeviceUIData[] results =
				mobileServices.GetMobileWSInstance().GetDevicesForComputerIds(new int[] { cs.ID });

			// Only the first returned device is used. A null or empty result adds nothing to the
			// menu and is only logged.
			if (results != null && results.Length >= 1)
			{
				UserTree.DeviceListNode deviceListNode = new UserTree.DeviceListNode(results[0]);
				deviceListNode.Initialize(mobileServices);

				WinConsoleContextMenu devMenu = new WinConsoleContextMenu(null);
				deviceListNode.AddDeviceSpecificContextMenuItems(devMenu, cs.DeviceID);

				if (devMenu.WinConsoleMenuItems.Length > 0)
				{
					// The "@-" entries go before and after the copied items, and only when there
					// is at least one item.
					actualMenu.Add("@-", null, true, true);
					foreach (WinConsoleMenuItem menuItem in devMenu.WinConsoleMenuItems)
					{
						actualMenu.Add(menuItem);
					}
					actualMenu.Add("@-", null, true, true);
				}
			}
			else
			{
				RollingLog.Log("list of devices was empty or null cs.ID is {0}",cs.ID);
			}
		}
	}
}
