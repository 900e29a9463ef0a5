using System;
using System.Data;
using System.Windows.Forms;
using CyviVia.ManagementSuite.Database;

namespace CyviVia.ManagementSuite.WinConsole.Inventory
{
    /// <summary>A device's inventory: the attributes of its Computer record, one per line.</summary>
    public class InventoryForm : Form
    {
        private readonly ListView _attributes = new ListView();

        public InventoryForm(int computerIdn)
        {
            Name = "InventoryForm";
            Width = 500;
            Height = 400;
            _attributes.Dock = DockStyle.Fill;
            _attributes.View = View.Details;
            _attributes.Columns.Add("Attribute", 180);
            _attributes.Columns.Add("Value", 280);
            Controls.Add(_attributes);

            DataRow row = CyviViaDatabase.Get().ExecuteRowP("SELECT * FROM Computer WHERE Computer_Idn = ?", computerIdn);
            if (row == null)
            {
                Text = "Inventory";
                return;
            }
            Text = "Inventory - " + Convert.ToString(row.Table.Columns.Contains("DisplayName") ? row["DisplayName"] : computerIdn);
            foreach (DataColumn column in row.Table.Columns)
                _attributes.Items.Add(new ListViewItem(new string[] { column.ColumnName, Convert.ToString(row[column]) }));
        }

        public ListView Attributes
        {
            get { return _attributes; }
        }
    }
}
