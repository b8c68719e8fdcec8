using System.Collections.Generic;

namespace App.Core
{
    /// <summary>
    /// A node of a window tree: it wraps one view and links to its parent and its children.
    /// B, WindowComponent, GetWindow, GetView and Value all return the view; A and Parent the
    /// parent; a and Children the live child list.
    /// </summary>
    public abstract class Table<TWindow, TView> where TWindow : Table<TWindow, TView>
    {
        private readonly TView view;
        private TWindow parent;
        private readonly List<TWindow> children = new List<TWindow>();

        protected Table(TView view)
        {
            this.view = view;
        }

        public TView B()
        {
            return this.view;
        }

        public TView WindowComponent()
        {
            return this.view;
        }

        public TView GetWindow()
        {
            return this.view;
        }

        public TView GetView()
        {
            return this.view;
        }

        public TView Value()
        {
            return this.view;
        }

        /// <summary>
        /// Null while the node is not attached.
        /// </summary>
        public TWindow A()
        {
            return this.parent;
        }

        public TWindow Parent()
        {
            return this.parent;
        }

        /// <summary>
        /// Returns the live list, not a copy.
        /// </summary>
        public List<TWindow> a()
        {
            return this.children;
        }

        public List<TWindow> Children()
        {
            return this.children;
        }

        /// <summary>
        /// Appends the child and makes this node its parent. A child still under another parent
        /// is taken from that parent's list first.
        /// </summary>
        public void AddChild(TWindow child)
        {
            if (null != child.parent)
            {
                child.parent.children.Remove(child);
            }
            this.children.Add(child);
            child.SetParent((TWindow)this);
        }

        /// <summary>
        /// Does nothing for a node that is not a child of this one.
        /// </summary>
        public void RemoveChild(TWindow child)
        {
            if (this.children.Remove(child))
            {
                child.SetParent(null);
            }
        }

        /// <summary>
        /// Only sets the link; the child lists are kept by AddChild and RemoveChild.
        /// </summary>
        protected virtual void SetParent(TWindow parent)
        {
            this.parent = parent;
        }
    }
}
