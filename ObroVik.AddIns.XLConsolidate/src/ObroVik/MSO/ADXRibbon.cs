/*
 * Models the add-in's ribbon as a tree of components: each control joins the container it is
 * given, which then disposes it, and holds its child controls in Controls. Setting a control's
 * caption, visibility or enabled state raises Changed so the host can redraw it, and a button's
 * handlers run only when the host calls RaiseOnClick. Classic command bar controls sit outside
 * this tree and carry only an Enabled flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace ObroVik.MSO
{
    /// <summary>
    /// Flags let ribbons be combined with OR; msrExcelWorkbook is the only member, with value 1.
    /// </summary>
    [Flags]
    public enum ADXRibbons { msrExcelWorkbook = 1 }

    public enum ADXRibbonXControlSize { Regular, Large }

    public enum ADXRibbonXItemSize { Normal, Large }

    /// <summary>The control the host passes with a ribbon action.</summary>
    public interface IRibbonControl { }

    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public interface IADXRibbonComponent
    {
        bool Enabled { get; set; }
    }

    /// <summary>
    /// A ribbon control: its state and the controls it holds. Changed tells the host to show
    /// a new caption, visibility or enabled state.
    /// </summary>
    public abstract class ADXRibbonComponent : Component, IADXRibbonComponent
    {
        /// <summary>
        /// Starts empty, not null, so Caption reads as an empty string before it is set.
        /// </summary>
        private string caption = string.Empty;
        private bool visible = true;
        private bool enabled = true;

        protected ADXRibbonComponent(IContainer container)
        {
            // A container disposes the control along with itself; with null, no container disposes
            // it.
            if (container != null) container.Add(this);
        }

        /// <summary>
        /// Raised on every set of Caption, Visible or Enabled, even when the value is the same; the
        /// other properties change silently.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Child controls; adding one here does not add it to a container.
        /// </summary>
        public List<ADXRibbonComponent> Controls { get; } = new List<ADXRibbonComponent>();
        public string Id { get; set; }
        public string Caption { get { return caption; } set { caption = value; OnChanged(); } }
        public bool Visible { get { return visible; } set { visible = value; OnChanged(); } }
        public bool Enabled { get { return enabled; } set { enabled = value; OnChanged(); } }
        public ADXRibbons Ribbons { get; set; }
        public string ScreenTip { get; set; }
        public string SuperTip { get; set; }
        public string KeyTip { get; set; }
        public string Description { get; set; }
        public Icon Glyph { get; set; }
        public Color ImageTransparentColor { get; set; }

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    public class ADXRibbonTab : ADXRibbonComponent
    {
        public ADXRibbonTab(IContainer container) : base(container) { }
    }

    public class ADXRibbonGroup : ADXRibbonComponent
    {
        public ADXRibbonGroup(IContainer container) : base(container) { }
        public bool Shared { get; set; }
    }

    public class ADXRibbonBox : ADXRibbonComponent
    {
        public ADXRibbonBox(IContainer container) : base(container) { }
    }

    public class ADXRibbonButton : ADXRibbonComponent
    {
        public ADXRibbonButton(IContainer container) : base(container) { }
        public ADXRibbonXControlSize Size { get; set; }
        public event ADXRibbonOnAction_EventHandler OnClick;

        /// <summary>Called by the host when the user clicks the control.</summary>
        public void RaiseOnClick(IRibbonControl control, bool pressed)
        {
            // Enabled and Visible are not consulted, so handlers run whenever the host calls this.
            if (OnClick != null) OnClick(this, control, pressed);
        }
    }

    public class ADXRibbonSplitButton : ADXRibbonButton
    {
        public ADXRibbonSplitButton(IContainer container) : base(container) { }
    }

    public class ADXRibbonMenu : ADXRibbonComponent
    {
        public ADXRibbonMenu(IContainer container) : base(container) { }
        public ADXRibbonXItemSize ItemSize { get; set; }
    }

    public class ADXRibbonMenuSeparator : ADXRibbonComponent
    {
        public ADXRibbonMenuSeparator(IContainer container) : base(container) { }
    }

    /// <summary>A classic command bar control (Office 2003 menus and toolbars).</summary>
    public class ADXCommandBarControl : Component
    {
        /// <summary>
        /// Not a ribbon component: it joins no container and raises no Changed, so setting Enabled
        /// notifies no one.
        /// </summary>
        public bool Enabled { get; set; } = true;
    }
}
