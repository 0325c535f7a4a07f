/*
 * Edits a list as a column of ListPickers, one per chosen item plus one blank picker at the end.
 * Setting SourceCollection or TargetCollection rebuilds the pickers from the target's items, but
 * only once both are set. Every picker selection change removes blank and duplicate pickers, keeps
 * a blank picker last, and rewrites TargetCollection from the remaining selections in picker
 * order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Input;

namespace TELDERIA.UI
{
	public partial class SimpleCollectionEditor : UserControl
	{
		public SimpleCollectionEditor()
		{
			// Required to initialize variables
			InitializeComponent();
		}

		/// <summary>
		/// Target collection for editor changes.
		/// </summary>
		public static readonly DependencyProperty TargetCollectionProperty = DependencyProperty.Register("TargetCollection", typeof(IList), typeof(SimpleCollectionEditor), new PropertyMetadata(OnCollectionChanged));

		/// <summary>
		/// Gets or sets the target collection.
		/// </summary>
		/// <value>The target collection.</value>
		public IList TargetCollection
		{
			get { return (IList)GetValue(TargetCollectionProperty); }
			set { SetValue(TargetCollectionProperty, value); }
		}

		/// <summary>
		/// Source collection for editor items.
		/// </summary>
		public static readonly DependencyProperty SourceCollectionProperty = DependencyProperty.Register("SourceCollection", typeof(IList), typeof(SimpleCollectionEditor), new PropertyMetadata(OnCollectionChanged));

		/// <summary>
		/// Gets or sets the source collection.
		/// </summary>
		/// <value>The source collection.</value>
		public IList SourceCollection
		{
			get { return (IList)GetValue(SourceCollectionProperty); }
			set { SetValue(SourceCollectionProperty, value); }
		}

		private static void OnCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			SimpleCollectionEditor sce = (SimpleCollectionEditor)d;
			sce.SetupEditor();
		}

		private void SetupEditor()
		{
			if (TargetCollection == null || SourceCollection == null) return;
			StackContainer.Children.Clear();

			// Each target item maps to its position in SourceCollection, and repeated positions
			// collapse to one. Items at position 0 or not found (-1) get no picker, so position 0
			// acts as the empty choice.
			foreach (int index in TargetCollection.Cast<object>().Select((e) => SourceCollection.IndexOf(e)).Distinct().ToList())
			{
				if (index > 0)
				{
					CreatePicker().SelectedIndex = index;
				}
			}
			// The trailing blank picker is where the user adds another item.
			CreatePicker();
		}

		private ListPicker CreatePicker()
		{
			ListPicker picker = new ListPicker() { ItemsSource = SourceCollection };
			picker.Style = (Style)Resources["ListPickerTemplate"];
			picker.SelectionChanged += OnPickerSelectionChanged;
			picker.Tap += OnPickerTap;
			StackContainer.Children.Add(picker);
			return picker;
		}

		private void OnPickerTap(object sender, System.Windows.Input.GestureEventArgs e)
		{
			ListPicker picker = (ListPicker)sender;
			// On tap, a picker that is collapsed in Normal mode is opened.
			if (picker.ListPickerMode == ListPickerMode.Normal) picker.Open();
		}

		private void OnPickerSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			List<int> indexes = new List<int>();
			List<ListPicker> toDelete = new List<ListPicker>();
			foreach (ListPicker picker in StackContainer.Children.OfType<ListPicker>())
			{
				// The first picker holding an index keeps it; later pickers with the same index,
				// or with an index of 0 or less, are marked for removal. For example, selections
				// 2, 2, 0 keep only the first picker.
				if (indexes.Contains(picker.SelectedIndex) || picker.SelectedIndex <= 0) toDelete.Add(picker);
				else indexes.Add(picker.SelectedIndex);
			}
			// The last picker is spared even when blank, so one empty slot always remains.
			if (((ListPicker)StackContainer.Children.Last()).SelectedIndex <= 0) toDelete.Remove((ListPicker)StackContainer.Children.Last());
			foreach (ListPicker deletePicker in toDelete)
			{
				StackContainer.Children.Remove(deletePicker);
			}
			// When the last picker now holds a real selection, a new blank picker is appended
			// after it.
			if (((ListPicker)StackContainer.Children.Last()).SelectedIndex > 0)
			{
				CreatePicker();
			}

			// TargetCollection is cleared and refilled from the kept indexes in picker order on
			// every change.
			TargetCollection.Clear();
			foreach (int index in indexes)
			{
				TargetCollection.Add(SourceCollection[index]);
			}
		}
	}
}
