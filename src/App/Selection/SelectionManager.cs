/*
 * Keeps a list of selected primitives in step with each primitive's IsSelected flag and notifies
 * subscribers through one delegate when a caller passes fireEvent. Select and Deselect check the
 * flag first, so repeated calls neither duplicate list entries nor fire the event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using App.Shapes;
using Board;
using GerberViewer;

namespace App.Selection
{
	public class SelectionManager
	{
		public delegate void SelectionChangedHandler();

		private SelectionChangedHandler selectionChanged;

		public void AddSelectionChanged(SelectionChangedHandler handler)
		{
			selectionChanged += handler;
		}

		public void RemoveSelectionChanged(SelectionChangedHandler handler)
		{
			selectionChanged -= handler;
		}

		public BoardCanvas Host; //my BoardCanvas
		private ArrayList selected; // list of Board.Primitive

		public ArrayList Items;

		public int Revision;

		public SelectionManager(BoardCanvas host)
		{
			Host = host;
			Items = new ArrayList();
			selected = new ArrayList();
		}

		public void ClearSelection(bool fireEvent)
		{
			foreach (Primitive
				x in selected) x.IsSelected = false;
			selected.Clear();

			if (fireEvent && selectionChanged != null) selectionChanged();
		}

		/// <summary>
		/// Unlike ClearSelection, this works through the host's selected shapes and calls
		/// Select(false) on their selectable primitives, leaving the private list untouched.
		/// </summary>
		public void DeselectAll(bool fireEvent)
		{
			foreach (Shape
				         x in Host.Layers.GetSelectedEntities())
				foreach (Primitive
					         s in x.Group.Selectables) s.Select(false);

			if (fireEvent && selectionChanged != null) selectionChanged();
		}

		public void Select(Primitive item, bool fireEvent)
		{
			if (item.IsSelected) return;
			item.IsSelected = true;
			selected.Add(item);

			if (fireEvent && selectionChanged != null) selectionChanged();
		}

		public void Deselect(Primitive item, bool fireEvent)
		{
			if (!item.IsSelected) return;
			item.IsSelected = false;
			selected.Remove(item);

			if (fireEvent && selectionChanged != null) selectionChanged();
		}

		public ArrayList GetSelectedItems()
		{
			// Returns a copy, so callers can iterate while the selection changes.
			return (new ArrayList(selected));
		}

		public Primitive GetSelectedAt(int index)
		{
			// Out-of-range indexes, negatives included, give null instead of throwing.
			if (index >= 0 && index < selected.Count) return ((Primitive)selected[index]);
			return (null);
		}

		public long Count
		{
			get { return selected.Count; }
		}

		/// <summary>
		/// Fires regardless of any fireEvent argument, so several changes made with fireEvent false
		/// can be announced once.
		/// </summary>
		public void RaiseChanged()
		{
			if (selectionChanged != null) selectionChanged();
		}
	};
} // namespace App.Selection
