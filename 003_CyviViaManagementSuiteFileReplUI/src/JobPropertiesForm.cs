/*
 * A replication job's log (the job's JobLog text), shown read only.
 */
using System.Windows.Forms;
using CyviVia.ManagementSuite.SoftwareDistribution.Business;

namespace CyviVia.ManagementSuite.FileReplUI
{
	public class JobPropertiesForm : Form
	{
		internal readonly TextBox textLog = new TextBox();

		public JobPropertiesForm(FileReplJob job)
		{
			Text = FileReplBiz.Strings.MenuItem_JobLog + " - " + job.SourcePath;
			Width = 560;
			Height = 420;
			StartPosition = FormStartPosition.CenterParent;
			textLog.Multiline = true;
			textLog.ReadOnly = true;
			textLog.ScrollBars = ScrollBars.Both;
			textLog.Dock = DockStyle.Fill;
			textLog.Text = job.JobLog;
			Controls.Add(textLog);
		}
	}
}
