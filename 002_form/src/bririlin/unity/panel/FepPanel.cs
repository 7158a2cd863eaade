using System;
using System.Collections.Generic;

using bririlin.unity.native;
using bririlin.unity.ui;

namespace bririlin.unity.panel
{
	/// <summary>Gets the actions of the components of a panel.</summary>
	public interface ComponentListener
	{
		/// <summary>type 1 is the button's action.</summary>
		void ComponentAction(Component c, int type, int param);
	}

	/// <summary>
	/// A text input panel shown with the device's input (FEP) panel: its first label is the
	/// title, its text box the text, its first two buttons the positive and negative choices.
	/// Start opens it without blocking and watches for the answer each frame; Show waits for it.
	/// The answer sets the text box and is handed to the listener as the button's action (type 1).
	/// </summary>
	public class FepPanel : ComponentListener
	{
		/// <summary>The input panel shown now, or null while the canvas is shown.</summary>
		public static FepPanel Current { get; internal set; }

		private List<Component> components_ = new List<Component>();
		private ComponentListener listener_;
		private string[] softLabels_ = new string[2];
		private bool started_;

		/// <summary>Width of a text in half-width characters: a full-width one counts two.</summary>
		public static int GetStringLength(string text)
		{
			int n = 0;
			foreach (char c in text)
			{
				n += (c < 0x100 || (c >= 0xFF61 && c <= 0xFF9F)) ? 1 : 2;
			}
			return n;
		}

		public int GetWidth()
		{
			return Canvas.GetInstance().GetWidth();
		}

		public int GetHeight()
		{
			return Canvas.GetInstance().GetHeight();
		}

		/// <summary>The panel places its components itself (null: at their own locations).</summary>
		public void SetLayoutManager(object layoutManager)
		{
		}

		public void Add(Component c)
		{
			components_.Add(c);
		}

		public void SetComponentListener(ComponentListener listener)
		{
			listener_ = listener;
		}

		public void SetSoftLabel(int key, string label)
		{
			softLabels_[key] = label;
		}

		public virtual void ComponentAction(Component c, int type, int param)
		{
		}

		private T Find<T>(int nth) where T : Component
		{
			foreach (Component c in components_)
			{
				if (c is T t)
				{
					if (nth == 0) return t;
					nth--;
				}
			}
			return null;
		}

		private string Title()
		{
			Label l = Find<Label>(0);
			return l != null ? l.GetText() : string.Empty;
		}

		/// <summary>Opens the input panel and watches each frame for its answer.</summary>
		public void Start()
		{
			TextBox box = Find<TextBox>(0);
			Button ok = Find<Button>(0);
			Button cancel = Find<Button>(1);
			BririlinPlugin.StartFepPanel(Title(), box.GetText(), box.GetInputMode(), ok != null ? ok.GetLabel() : null,
				cancel != null ? cancel.GetLabel() : null, box.GetMaxLength());
			if (!started_)
			{
				started_ = true;
				IApplication.GetCurrentApp().Updated += OnUpdated;
			}
		}

		private void OnUpdated(object sender, EventArgs e)
		{
			if (!BririlinPlugin.IsFepPanelFinish())
			{
				return;
			}
			started_ = false;
			IApplication.GetCurrentApp().Updated -= OnUpdated;
			Answer(BririlinPlugin.GetFepPanelResult());
		}

		/// <summary>Shows the input panel and waits for its answer.</summary>
		public void Show()
		{
			TextBox box = Find<TextBox>(0);
			Button ok = Find<Button>(0);
			Button cancel = Find<Button>(1);
			Answer(BririlinPlugin.ShowFepPanel(Title(), box.GetText(), box.GetInputMode(), ok != null ? ok.GetLabel() : null,
				cancel != null ? cancel.GetLabel() : null, box.GetMaxLength()));
		}

		/// <summary>An answer whose first entry is the text is the positive button; none is the negative one.</summary>
		private void Answer(string[] result)
		{
			ComponentListener listener = listener_ != null ? listener_ : this;
			if (result != null && result.Length > 0 && result[0] != null)
			{
				Find<TextBox>(0).SetText(result[0]);
				listener.ComponentAction(Find<Button>(0), 1, 0);
			}
			else
			{
				listener.ComponentAction(Find<Button>(1), 1, 0);
			}
		}
	}

	/// <summary>What the screen shows: the canvas or an input panel.</summary>
	public static class Display
	{
		public static void SetCurrent(object displayable)
		{
			FepPanel.Current = displayable as FepPanel;
		}
	}
}
