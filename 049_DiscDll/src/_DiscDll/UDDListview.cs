/*
 * Wraps a Windows Forms list view so that both window procedures pass on only messages whose
 * window handle equals this control's own handle. All other messages are dropped, and any
 * exception raised while a message is handled is discarded.
 */
using System;
using System.Windows.Forms;

namespace _DiscDll
{
	/// <summary>
	/// List view that ignores messages addressed to other windows.
	/// </summary>
	public class UDDListview :System.Windows.Forms.ListView
	{	
		#region Operations
		public UDDListview()
		{
		}
		#endregion
		//Protected operations 
		#region Operations

		private	bool isValidateMs(Message m)
		{
		
			try
			{

				// A message for any other window falls through to the final return and yields
				// false, so the caller drops it.
				if(m.HWnd == this.Handle)
				{
					m.HWnd.ToInt64();
					return true;
				}		

			}
			catch(System.NullReferenceException e)
			{
				return false;
			}
			catch(System.Exception ex)
			{
				
			}


				return false;
		}

		protected override void DefWndProc(ref Message m)
		{
			try
			{
			   if(!isValidateMs(m))
			   {
				    return;
			   }
				base.DefWndProc (ref m);
			}
			catch(System.Exception ex)
			{


			}
		}

		protected override void WndProc(ref Message m)
		{
			try
			{

				if(!isValidateMs(m))
				{
					return;
				}
				base.WndProc (ref m);
			}
			catch(System.Exception ex)
			{
			
			}
		}
		#endregion
	}
}
