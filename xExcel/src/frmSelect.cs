using System;
using System.Data;
using System.Windows.Forms;

namespace xExcel
{
    /// <summary>
    /// 选择Excel工作表的框体(Dialog.SelectTable)
    /// </summary>
    public partial class frmSelect : Form
    {
        public string FilePath;
        public DataTable CurrentDataTable;

        public frmSelect()
        {
            InitializeComponent();
        }

        private void frmSelect_Load(object sender, EventArgs e)
        {
            // SelectTable binds the sheet names before it sets FilePath, so the current row is
            // loaded again once the form opens.
            dgvSheet_CurrentCellChanged(sender, e);
        }

        private void dgvSheet_CurrentCellChanged(object sender, EventArgs e)
        {
            if (this.dgvSheet.CurrentCell == null || string.IsNullOrEmpty(FilePath))
            {
                return;
            }
            string sheetname = string.Format("{0}", this.dgvSheet.Rows[this.dgvSheet.CurrentCell.RowIndex].Cells[0].Value);
            // CurrentDataTable is what SelectTable hands back on OK.
            DGV.DataSource = CurrentDataTable = Excel.GetTableSheet(FilePath, sheetname);
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.Cancel;
            Close();
        }
    }
}
