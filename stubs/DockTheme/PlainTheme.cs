// Stand-in for the DockPanelSuite theme packages (ThemeVS2005 and the like), which are not served.
// A plain theme built on DockPanelSuite's public ThemeBase: the library's own built-in factories for
// windows, splitters and indicators, plus a simple caption and tab strip, so every pane docks and shows.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace WeifenLuo.WinFormsUI.Docking
{
	public class PlainTheme : ThemeBase
	{
		public PlainTheme()
		{
			// The library keeps its built-in factories in an internal theme; they are taken over here.
			Type builtIn = typeof(DockPanel).Assembly.GetType("WeifenLuo.WinFormsUI.Docking.DefaultTheme");
			ThemeBase inner = (ThemeBase)Activator.CreateInstance(builtIn, true);
			foreach (PropertyInfo property in typeof(DockPanelExtender).GetProperties())
			{
				property.SetValue(Extender, property.GetValue(inner.Extender, null), null);
			}
			Extender.DockPaneCaptionFactory = new CaptionFactory();
			Extender.DockPaneStripFactory = new StripFactory();
			Extender.AutoHideStripFactory = new AutoHideStripFactory();
		}

		private class AutoHideStripFactory : DockPanelExtender.IAutoHideStripFactory
		{
			public AutoHideStripBase CreateAutoHideStrip(DockPanel panel)
			{
				return new PlainAutoHideStrip(panel);
			}
		}

		// The strip spans the whole dock panel and relies on a window region to let the panes show
		// through, which Mono does not honour; this plain theme draws no auto-hide tabs and keeps it empty.
		private class PlainAutoHideStrip : AutoHideStripBase
		{
			public PlainAutoHideStrip(DockPanel panel) : base(panel)
			{
			}

			protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
			{
				base.SetBoundsCore(0, 0, 0, 0, specified);
			}

			protected override int MeasureHeight()
			{
				return 0;
			}

			protected override Rectangle GetTabBounds(Tab tab)
			{
				return Rectangle.Empty;
			}

			protected override IDockContent HitTest(Point point)
			{
				return null;
			}
		}

		private class CaptionFactory : DockPanelExtender.IDockPaneCaptionFactory
		{
			public DockPaneCaptionBase CreateDockPaneCaption(DockPane pane)
			{
				return new PlainCaption(pane);
			}
		}

		private class StripFactory : DockPanelExtender.IDockPaneStripFactory
		{
			public DockPaneStripBase CreateDockPaneStrip(DockPane pane)
			{
				return new PlainStrip(pane);
			}
		}

		private class PlainCaption : DockPaneCaptionBase
		{
			public PlainCaption(DockPane pane) : base(pane)
			{
				SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			}

			protected override int MeasureHeight()
			{
				return Font.Height + 6;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				bool active = DockPane.IsActivated;
				using (Brush back = new SolidBrush(active ? SystemColors.ActiveCaption : SystemColors.Control))
				{
					e.Graphics.FillRectangle(back, ClientRectangle);
				}
				string text = DockPane.CaptionText;
				TextRenderer.DrawText(e.Graphics, text, Font, new Rectangle(4, 0, Width - 8, Height),
					active ? SystemColors.ActiveCaptionText : SystemColors.ControlText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
				base.OnPaint(e);
			}

			protected override void OnRefreshChanges()
			{
				Invalidate();
			}
		}

		private class PlainStrip : DockPaneStripBase
		{
			public PlainStrip(DockPane pane) : base(pane)
			{
				SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
			}

			private bool Hidden
			{
				get { return DockPane.IsAutoHide || (Tabs.Count <= 1 && Appearance == DockPane.AppearanceStyle.ToolWindow); }
			}

			protected override int MeasureHeight()
			{
				return Hidden ? 0 : Font.Height + 8;
			}

			protected override void EnsureTabVisible(IDockContent content)
			{
			}

			protected override int HitTest(Point point)
			{
				for (int i = 0; i < Tabs.Count; i++)
				{
					if (GetTabBounds(Tabs[i]).Contains(point))
					{
						return i;
					}
				}
				return -1;
			}

			protected override Rectangle GetTabBounds(Tab tab)
			{
				int x = 2;
				for (int i = 0; i < Tabs.Count; i++)
				{
					int width = TextRenderer.MeasureText(Tabs[i].Content.DockHandler.TabText ?? "", Font).Width + 12;
					if (Tabs[i] == tab)
					{
						return new Rectangle(x, 1, width, Height - 2);
					}
					x += width;
				}
				return Rectangle.Empty;
			}

			public override GraphicsPath GetOutline(int index)
			{
				GraphicsPath path = new GraphicsPath();
				Rectangle bounds = index >= 0 && index < Tabs.Count ? GetTabBounds(Tabs[index]) : ClientRectangle;
				path.AddRectangle(RectangleToScreen(bounds));
				path.AddRectangle(DockPane.RectangleToScreen(DockPane.ClientRectangle));
				return path;
			}

			protected override void OnPaint(PaintEventArgs e)
			{
				e.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
				foreach (Tab tab in Tabs)
				{
					Rectangle bounds = GetTabBounds(tab);
					bool active = tab.Content == DockPane.ActiveContent;
					e.Graphics.FillRectangle(active ? SystemBrushes.Window : SystemBrushes.ControlLight, bounds);
					e.Graphics.DrawRectangle(SystemPens.ControlDark, bounds);
					TextRenderer.DrawText(e.Graphics, tab.Content.DockHandler.TabText, Font, bounds, SystemColors.ControlText,
						TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
				}
				base.OnPaint(e);
			}

			protected override void OnRefreshChanges()
			{
				Invalidate();
			}
		}
	}
}
