/*
 * Resolves unmanaged target machines again through DNS and writes any changed address back to the
 * tcp table. DNSResolveTargets walks Targets and matches each one by name against the cached list
 * of unmanaged computers. It sets CurrentTarget and CurrentUnManagedMachine as shared cursors that
 * the logging, address-comparison and update helpers read. Targets must be set, through
 * GetInstance(machines) or the property, before resolving. The unmanaged list is queried once per
 * instance and then cached, so rows added later need a new instance.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Data;
using System.Collections;
using CyviVia.ManagementSuite.TaskHandler;
using CyviVia.ManagementSuite.Database;
using CyviVia.ManagementSuite.Data;
using CyviVia.ManagementSuite.Diagnostics;

namespace CyviVia.ManagementSuite.SoftwareDistribution.Business {
  public class TaskDNSResolver {
    CyviViaDatabase _database = null;
    ITargetMachine [] _targets = null;
    ITargetMachine _currentTarget = null;
    RowHelper _currentRow = null;
    object m_oItem = null;
    /// <summary>
    /// Filled lazily by UnManagedMachines with DataRow items and then reused for the life of the
    /// instance.
    /// </summary>
    ArrayList _unmanagedMachines = null;

    public CyviViaDatabase Database {
      get {
        if (null == _database) {
          _database = DB.db;
        }

        return _database;
      }
    }

    public ITargetMachine CurrentTarget {
      get {
        return _currentTarget;
      }
      set {
        _currentTarget = value;
      }
    }

    public ITargetMachine[] Targets {
      get {
        return _targets;
      }
      set {
        _targets = value;
      }
    }

    public object CurrentUnManagedMachine {
      get {
        return m_oItem;
      }
      set {
        m_oItem = value;
        // Resetting the cached RowHelper makes CurrentRow rebuild it for the newly selected row.
        _currentRow = null;
      }
    }

    public RowHelper CurrentRow {
      get {
        if (null == _currentRow) {
          // Wraps whatever was last assigned to CurrentUnManagedMachine, cast to DataRow.
          _currentRow = new RowHelper(CurrentUnManagedMachine as DataRow);
        }

        return _currentRow;
      }
    }

    public string CurrentUnManagedMachineName {
      get {
        return CurrentRow.GetString("DeviceName");
      }
    }

    public IPAddress CurrentUnManagedMachineIpAddress {
      get {
        return IPAddress.Parse(UnPadIpAddress(CurrentRow.GetString("Address")));
      }
    }

    public int CurrentIdentity {
      get {
        return CurrentRow.GetInt("Computer_Idn");
      }
    }

    public ArrayList UnManagedMachines {
      get {
        if (null == _unmanagedMachines) {
          _unmanagedMachines = new ArrayList();

          // A computer counts as unmanaged when its DeviceId equals the parameter and its Type is
          // null. The join to tcp supplies the stored address.
          string sqlUnmanagedMachines = "SELECT c.Computer_Idn, c.DeviceName, c.DeviceId, t.Address FROM Computer c, tcp t WHERE c.DeviceId = ? AND c.Computer_Idn = t.Computer_Idn AND c.Type IS NULL";
          DataTable dataMachines = Database.ExecuteDataTableP(sqlUnmanagedMachines, "Unassigned");
          // An empty result still caches the empty list, so the query is not repeated.
          if (null == dataMachines || 0 >= dataMachines.Rows.Count) {
            return _unmanagedMachines;
          }

          foreach (DataRow rowMachine in dataMachines.Rows) {
            _unmanagedMachines.Add(rowMachine);
          }
        }

        return _unmanagedMachines;
      }
    }

    private TaskDNSResolver() { }
    private TaskDNSResolver(ITargetMachine[] machines) {
      Targets = machines;
    }

    private bool FindMachineInUnManagedList(ITargetMachine target) {
      foreach (DataRow rowMachine in UnManagedMachines) {
        RowHelper rowHelper = new RowHelper(rowMachine);
        // Names compare case-insensitively, and the first matching row becomes the current
        // machine.
        if (rowHelper.GetString("DeviceName").ToLower() != target.Name().ToLower()) {
          continue;
        }

        CurrentUnManagedMachine = rowMachine;
        return true;
      }

      return false;
    }

    private static string TrimLeadingZeros(string strPart) {
      string strTrimmed = strPart.TrimStart(new char[] { '0' });
      // An all-zero part such as 000 trims to empty and is restored as 0. An empty part stays
      // empty.
      if (strTrimmed.Length == 0 && strPart.Length > 0) {
        return "0";
      }

      return strTrimmed;
    }

    private string UnPadIpAddress(string strIp) {
      string strUnPaddedIp = string.Empty;
      string[] strParts = strIp.Split('.');
      // Anything other than four parts yields an empty string, which IPAddress.Parse then rejects.
      if (strParts.Length == 4) {
        strUnPaddedIp = string.Format("{0}.{1}.{2}.{3}", 
          new object[] {
            TrimLeadingZeros(strParts[0]), 
            TrimLeadingZeros(strParts[1]), 
            TrimLeadingZeros(strParts[2]), 
            TrimLeadingZeros(strParts[3])
          }
        );
      }
      
      return strUnPaddedIp;
    }

    private bool IpAddressMatches(string strNewIpAddress) {
      try {
        IPAddress hostAddress = IPAddress.Parse(UnPadIpAddress(strNewIpAddress));
        // A parse failure of either address is logged and reported as a mismatch, which leads to
        // the address being rewritten.
        return hostAddress.Equals(CurrentUnManagedMachineIpAddress);
      } catch(Exception e) {
        LogToTarget(string.Format("Error parsing target ip address, error was {0}", e.Message));
      }
      return false;
    }

    private void UpdateCurrentUnManagedMachineIpAddress(string strNewIp) {
      if (null == strNewIp || 0 == strNewIp.Length) {
        return;
      }

      try {
        string sqlUnmanagedAddressUpdate = "UPDATE tcp SET Address = ? WHERE Computer_Idn = ?";
        // Writes the address in the text form DNS returned. Errors are logged to the target, not
        // thrown.
        Database.ExecuteNonQueryP(sqlUnmanagedAddressUpdate, strNewIp, CurrentIdentity);
      } catch (Exception e) {
        LogToTarget(string.Format(@"Unable to update the DNS resolved address for target machine {0}, error was {1}.", 
          CurrentUnManagedMachineName, e.Message));
      }
    }

    private void LogToTarget(string strLogEntry) {
      // Needs CurrentTarget to be set; DNSResolveTargets sets it before any helper logs.
      CurrentTarget.AppendToMachineLog(strLogEntry);
    }

    public static TaskDNSResolver GetInstance() {
      return new TaskDNSResolver();
    }
    public static TaskDNSResolver GetInstance(ITargetMachine[] machines) {
      return new TaskDNSResolver(machines);
    }

    public void DNSResolveTargets() {
      // Returns early when there are no unmanaged computers, so no target is resolved or logged.
      if (0 >= UnManagedMachines.Count) {
        // no unmanaged machines at all, nothing to resolve
        return;
      }

      // try and resolve targets via dns before we continue
      foreach (ITargetMachine target in Targets) {
        try {
          // make sure that we know about this machine
          CurrentTarget = target;
          if (!FindMachineInUnManagedList(target)) {
            // this machine isn't unmanaged, so don't check it
            LogToTarget(string.Format(@"Target machine {0} is not an unmanaged machine.", target.Name()));
            continue;
          }

          LogToTarget(string.Format(@"Resolving target machine {0}.", target.Name()));

          // resolve the address via DNS
          IPHostEntry hostEntry = Dns.GetHostEntry(target.Name());

          // check to see if the address is the same as what we have
          IPAddress newAddress = null;
          foreach (IPAddress address in hostEntry.AddressList) {
            if (address.AddressFamily == AddressFamily.InterNetwork) {
              newAddress = address;
              break;
            }
          }
          if (null == newAddress) {
            LogToTarget(string.Format(@"No IPv4 address was returned for target machine {0}.", target.Name()));
            continue;
          }
          string strNewIp = newAddress.ToString();
          if (!IpAddressMatches(strNewIp)) {
            // the machines address has changed, let's update out database
            UpdateCurrentUnManagedMachineIpAddress(strNewIp);
            // The target refreshes its own address only after the database row has been updated.
            target.UpdateIPAddress();
          }
        } catch (Exception e) {
          // A DNS failure for one target is logged, and the loop moves on to the next target.
          LogToTarget(string.Format(@"Unable to resolve target {0} via DNS, error was {1}.", target.Name(), e.Message));
        }
      }
    }
  }
}
