/*
 * Wraps a delivery method as a policy remote operation and attaches the operations that go with
 * it. GetInstance builds the delivery method node, adds an optional run-at-login child, then adds
 * a portal child chosen by APM policy type. GetFinalObjects builds the ordered operations that
 * close out a task: portal completion with an optional reschedule child, optional result display,
 * notification stop, and reboot. The node is identified by core server plus delivery method id,
 * and Marshal emits the method through DeliveryMethodMarshaler.
 */
using System;
using System.Collections.Generic;
using CyviVia.Policy.Shared.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;
using CyviVia.ManagementSuite.SoftwareDistribution.Business.ImportExport;

namespace CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations
{
	public class RemoteOperationDeliveryMethod : RemoteOperationBase
	{
		public static RemoteOperation GetInstance(SoftwareDistributionTask task, string coreServer)
		{
			return GetInstance( task, task.DeliveryMethod, coreServer );
		}

		/// <summary>
		/// With no task, no RemoteOperationPortal child can be added, so a non-DALSALOR method gets
		/// only the run-at-login child, if any.
		/// </summary>
		public static RemoteOperation GetInstance(DeliveryMethod method, string coreServer)
		{
			return GetInstance( null, method, coreServer );
		}

		private static RemoteOperation GetInstance(SoftwareDistributionTask task, DeliveryMethod	method, string coreServer)
		{
			RemoteOperation operation = new RemoteOperationDeliveryMethod( method, coreServer );
			// DelayUntilLogin takes precedence and passes false to
			// RemoteOperationRunAtLogin.GetInstance. Only without it does AllowUserDelay plus
			// WaitForUserResponse pass true. If neither holds, no login child is added.
			if(method.DelayUntilLogin)
			{
				operation.AddChild( CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations.RemoteOperationRunAtLogin.GetInstance(false) );
			} else if(method.AllowUserDelay && method.WaitForUserResponse)
			{
				operation.AddChild( CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations.RemoteOperationRunAtLogin.GetInstance(true) );
			}

			// The DALSALOR policy type always gets the required-policy portal, task or not; any other
			// type gets a portal child only when a task is given.
			if( Database.APMAPI_POLICY_TYPE.DALSALOR == method.APMType )
			{
				operation.AddChild( CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations.RemoteOperationRequiredPolicyPortal.GetInstance() );
			}
			else
			{
				if( task != null )
				{
					operation.AddChild( CyviVia.ManagementSuite.SoftwareDistribution.TaskHandler.RemoteOperations.RemoteOperationPortal.GetInstance( task, coreServer ) );
				}
			}

			return operation;
		}
		
		/// <summary>
		/// task must be non-null because task.package is read. The result order is completion,
		/// optional display, optional notification stop, then reboot. Display needs both
		/// DisplayResultToUser and a package, and reboot is added whenever the task has a package.
		/// </summary>
		public static RemoteOperation[] GetFinalObjects(SoftwareDistributionTask task, DeliveryMethod	deliveryMethod, string coreServer)
		{
			RemoteOperation complete = RemoteOperationPortalComplete.GetInstance( deliveryMethod.Id, deliveryMethod.APMType,
				deliveryMethod.APMFrequency, deliveryMethod.APMPeriodicPeriod );
			
			if( PolicyNeedsRescheduling(deliveryMethod) )
			{
				complete.AddChild( RemoteOperationRescheduleRequiredPolicy.GetInstance(deliveryMethod.APMPeriodicPeriod, deliveryMethod.Id) );
			}

			List<RemoteOperation> operations = new List<RemoteOperation>();
			operations.Add( complete );
			if( deliveryMethod.DisplayResultToUser && task.package != null )
			{
				operations.Add( RemoteOperationDisplayTaskResult.GetInstance(deliveryMethod.Id, task.Name, task.package.Name) );
			}

			if( ! deliveryMethod.HideAllFeedback )
			{
				operations.Add( RemoteOperationStopActiveNotification.GetInstance() );
			}

			if( task.package != null )
			{
				operations.Add( RemoteOperationReboot.GetInstance(task.package.Name, coreServer, task.package.Id) );
			}
			
			return operations.ToArray();
		}

		/// <summary>
		/// Only the combination of DALSALOR policy type and MANUAL frequency returns true; for example,
		/// DALSALOR with any other frequency returns false.
		/// </summary>
		private static bool PolicyNeedsRescheduling(DeliveryMethod	deliveryMethod)
		{
			if( Database.APMAPI_POLICY_TYPE.DALSALOR != deliveryMethod.APMType )
			{
				return false;
			}

			if( Database.APMAPI_FREQUENCY.MANUAL != deliveryMethod.APMFrequency )
			{
				return false;
			}

			return true;
		}


		private string core = "";
		protected RemoteOperationDeliveryMethod(DeliveryMethod	method, string coreServer)
		{
			this.method = method;
			core = coreServer;
		}

		protected DeliveryMethod Method
		{
			get
			{
				return method;
			}
		}

		protected string Core
		{
			get
			{
				return core;
			}
		}


		public override string Identifier
		{
			get
			{
				// For example, core "core1" and method id 7 give "DeliveryMethod.core1.7", so the
				// same method on different cores yields different identifiers.
				return "DeliveryMethod." + Core + "." + Method.Id;
			}
		}

		public override string Marshal()
		{
			return DeliveryMethodMarshaler.GetInstance().Marshal( Method );
		}

		public override bool	Optional
		{
			get
			{
				return false;
			}
		}

		public override string Type
		{
			get
			{
				return "Task.DeliveryMethod";
			}
		}

		private DeliveryMethod method;
	}
}
