using System;
using System.Windows.Forms;

namespace RennoVia.Controls
{
	/// <summary>
	/// A vertical scroll bar whose range is long, for streams with more lines than an int holds.
	/// It drives a WinForms VScrollBar, scaled down when the range is too large for it.
	/// </summary>
	public class LongScrollBar
	{
		private const long MaxBarRange = 1 << 30;

		private readonly VScrollBar bar;
		private long value;
		private long minimum;
		private long maximum;
		private long largeChange = 1;
		private long scale = 1;
		private bool updating;

		/// <summary>
		/// Raised when <see cref="Value"/> changes, by the user or by code.
		/// </summary>
		public event EventHandler ValueChanged;

		public LongScrollBar(VScrollBar bar)
		{
			this.bar = bar;
			this.bar.Minimum = 0;
			this.bar.SmallChange = 1;
			this.bar.Scroll += new ScrollEventHandler(this.bar_Scroll);
			this.Update();
		}

		/// <summary>
		/// The WinForms bar shown.
		/// </summary>
		public VScrollBar Bar
		{
			get { return this.bar; }
		}

		public long Value
		{
			get { return this.value; }
			set
			{
				if (value < this.minimum)
					value = this.minimum;
				if (value > this.maximum)
					value = this.maximum;
				if (this.value != value)
				{
					this.value = value;
					this.UpdateBarValue();
					this.OnValueChanged();
				}
			}
		}

		public long Minimum
		{
			get { return this.minimum; }
			set
			{
				this.minimum = value;
				this.Update();
			}
		}

		public long Maximum
		{
			get { return this.maximum; }
			set
			{
				this.maximum = value;
				this.Update();
			}
		}

		/// <summary>
		/// Lines moved by a page step, and the size of the thumb.
		/// </summary>
		public long LargeChange
		{
			get { return this.largeChange; }
			set
			{
				this.largeChange = Math.Max(1, value);
				this.Update();
			}
		}

		public bool Visible
		{
			get { return this.bar.Visible; }
			set { this.bar.Visible = value; }
		}

		public int Width
		{
			get { return this.bar.Width; }
		}

		private void Update()
		{
			long range = Math.Max(0, this.maximum - this.minimum);
			this.scale = range > MaxBarRange ? (range + MaxBarRange - 1) / MaxBarRange : 1;
			this.updating = true;
			try
			{
				int large = (int)Math.Max(1, this.largeChange / this.scale);
				this.bar.Minimum = 0;
				this.bar.Maximum = (int)(range / this.scale) + large - 1;
				this.bar.LargeChange = large;
			}
			finally
			{
				this.updating = false;
			}
			if (this.value > this.maximum || this.value < this.minimum)
				this.Value = Math.Max(this.minimum, Math.Min(this.value, this.maximum));
			else
				this.UpdateBarValue();
		}

		private void UpdateBarValue()
		{
			this.updating = true;
			try
			{
				int barValue = (int)((this.value - this.minimum) / this.scale);
				barValue = Math.Max(this.bar.Minimum, Math.Min(barValue, this.bar.Maximum));
				this.bar.Value = barValue;
			}
			finally
			{
				this.updating = false;
			}
		}

		private void bar_Scroll(object sender, ScrollEventArgs e)
		{
			if (this.updating)
				return;
			this.Value = this.minimum + (long)e.NewValue * this.scale;
		}

		private void OnValueChanged()
		{
			if (this.ValueChanged != null)
				this.ValueChanged(this, EventArgs.Empty);
		}
	}
}
