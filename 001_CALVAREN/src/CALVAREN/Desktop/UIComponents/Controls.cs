using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CALVAREN.Common.Interface.Structures.UI;

// The generate screen's controls that no file declares, with the members its code uses.
namespace CALVAREN.Desktop.UIComponents
{
    /// <summary>A progress bar that shows a text over the bar; clicking it is the screen's "open file" action.</summary>
    public class ProgressStatusBar : ProgressBar
    {
        private string text;

        public ProgressStatusBar()
        {
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public void SetText(string value)
        {
            this.text = value;
            this.Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var bounds = this.ClientRectangle;
            ControlPaint.DrawBorder3D(e.Graphics, bounds, Border3DStyle.SunkenOuter);
            var done = new Rectangle(bounds.X, bounds.Y, bounds.Width * (this.Value - this.Minimum) / Math.Max(1, this.Maximum - this.Minimum), bounds.Height);
            e.Graphics.FillRectangle(Brushes.LightGreen, done);
            TextRenderer.DrawText(e.Graphics, this.text ?? string.Empty, this.Font, bounds, Color.Black);
        }
    }

    /// <summary>
    /// An on/off option shown as an image with a text for each state; SetPreview is the image
    /// shown while it is off.
    /// </summary>
    public class ImageToggle : PictureBox, ISupportInitialize
    {
        private readonly Label caption = new Label { Dock = DockStyle.Bottom, TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.Transparent };
        private Image checkedImage;
        private Image uncheckedImage;
        private string checkedText;
        private string uncheckedText;
        private bool isChecked;

        public ImageToggle()
        {
            this.SizeMode = PictureBoxSizeMode.Zoom;
            this.Controls.Add(this.caption);
            this.MouseDown += (sender, e) =>
            {
                if (this.Enabled)
                {
                    this.SetIsChecked(!this.isChecked);
                }
            };
            this.caption.MouseDown += (sender, e) => this.OnMouseDown(e);
        }

        public bool IsChecked() => this.isChecked;

        public void SetIsChecked(bool value)
        {
            this.isChecked = value;
            this.Image = value ? this.checkedImage : this.uncheckedImage;
            this.caption.Text = value ? this.checkedText : this.uncheckedText;
        }

        public void SetCheckedImage(Image image)
        {
            this.checkedImage = image;
            this.SetIsChecked(this.isChecked);
        }

        public void SetPreview(Image image)
        {
            this.uncheckedImage = image;
            this.SetIsChecked(this.isChecked);
        }

        public void SetCheckedText(string value)
        {
            this.checkedText = value;
            this.SetIsChecked(this.isChecked);
        }

        public void SetUncheckedText(string value)
        {
            this.uncheckedText = value;
            this.SetIsChecked(this.isChecked);
        }
    }

}

// The field grid's row and the filter grid's remove button are used without a namespace.
/// <summary>A row of the field grid: selected, display name, type, description.</summary>
public class FieldRow : DataGridViewRow
{
    public FieldRow(IUiField field, DataGridView grid)
    {
        this.Field = field;
        this.CreateCells(grid, field.IsSelected, field.DisplayName, field.Type, field.Description);
    }

    public IUiField Field { get; }

    /// <summary>A mandatory field is always selected.</summary>
    public void SetMandatory(bool mandatory)
    {
        if (mandatory)
        {
            this.SetSelected(true);
        }
    }

    public void SetSelected(bool selected)
    {
        this.Field.IsSelected = selected;
        this.Cells[0].Value = selected;
    }
}

/// <summary>The remove button of a filter row.</summary>
public class FilterButtonCell : DataGridViewButtonCell
{
    public FilterButtonCell()
    {
        this.FlatStyle = FlatStyle.Flat;
        this.UseColumnTextForButtonValue = true;
    }
}

namespace CALVAREN.Desktop.Helpers
{
    /// <summary>Values the generate screen compares with (imported with using static).</summary>
    public static class Dispatcher
    {
        /// <summary>The status of an active attribute or value ('N', as the ERP stores it).</summary>
        public const string StatusActive = "N";
    }

    /// <summary>The file dialogs of the generate screen.</summary>
    public static class FileDialogHelper
    {
        public static string GetSaveFilePath(IWin32Window owner, string fileName) => Save(owner, fileName, "Excel|*.xlsx");

        public static string GetPdfFilePath(IWin32Window owner) => Save(owner, null, "PDF|*.pdf");

        public static string GetCSVFilePath(IWin32Window owner, string fileName) => Save(owner, fileName, "Zip|*.zip|CSV|*.csv");

        /// <summary>Where a filter-and-field template is saved.</summary>
        public static string GetSaveLocation(IWin32Window owner) => Save(owner, null, "Template|*.xml");

        /// <summary>The filter-and-field template to load.</summary>
        public static string RetrieveTemplate(IWin32Window owner)
        {
            using (var dialog = new OpenFileDialog { Filter = "Template|*.xml" })
            {
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private static string Save(IWin32Window owner, string fileName, string filter)
        {
            using (var dialog = new SaveFileDialog { Filter = filter, FileName = fileName == null ? null : CleanFileName(fileName) })
            {
                return dialog.ShowDialog(owner) == DialogResult.OK ? dialog.FileName : null;
            }
        }

        private static string CleanFileName(string fileName)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, '-');
            }

            return fileName;
        }
    }
}
