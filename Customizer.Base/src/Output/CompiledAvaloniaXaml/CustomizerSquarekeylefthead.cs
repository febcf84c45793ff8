/*
 * Builds the visual tree for a drop-down selection control's template. A DataValidationErrors root
 * holds a grid with three rows and two columns. Stacked in the middle row are background and
 * highlight borders, a placeholder text, a presenter for the selected item, a drop-down glyph, and
 * a popup that hosts a scroll viewer around the items presenter. Template bindings copy the
 * templated ComboBox's own properties into these parts, and resource observables pull theme values
 * by key. Each named part is registered in the supplied name scope so that lookups by name, such
 * as PART_Popup and PART_ItemsPresenter, can find it.
 */
namespace CompiledAvaloniaXaml
{
	using System;

	using Avalonia;
	using Avalonia.Controls;
	using Avalonia.Controls.Presenters;
	using Avalonia.Controls.Primitives;
	using Avalonia.Data;
	using Avalonia.Data.Converters;
	using Avalonia.Layout;
	using Avalonia.Media.Immutable;

	public partial class os
	{
		private partial class XamlClosure_128
		{
			private partial class XamlClosure_129
			{
				/// <summary>
				/// Each call creates a new set of elements, so every templated control gets its own
				/// tree. Calls share only the resources looked up by key.
				/// </summary>
				public static object Build(IServiceProvider provider)
				{
					// If the provider is null or offers no INameScope, nameScope stays null and
					// every Register call below is skipped. The parts are still built but cannot
					// be found through the scope.
					INameScope nameScope = provider?.GetService(typeof(INameScope)) as INameScope;

					// The grid becomes the content of the DataValidationErrors root, so any error
					// display that control adds sits around the whole grid.
					DataValidationErrors root = new DataValidationErrors();

					Grid grid = new Grid();
					root.Content = grid;
					// The rows are sized Auto, Star, Auto. Every element here sits in row 1, so
					// the two Auto rows collapse to zero height and the middle row takes all the
					// height.
					RowDefinitions rowDefinitions = new RowDefinitions();
					rowDefinitions.Capacity = 3;
					rowDefinitions.Add(new RowDefinition(new GridLength(0.0, GridUnitType.Auto)));
					rowDefinitions.Add(new RowDefinition(new GridLength(1.0, GridUnitType.Star)));
					rowDefinitions.Add(new RowDefinition(new GridLength(0.0, GridUnitType.Auto)));
					grid.RowDefinitions = rowDefinitions;
					// Column 0 takes whatever width remains after the fixed 32-pixel column 1. For
					// example, a control 200 pixels wide gives column 0 a width of 168 pixels.
					ColumnDefinitions columnDefinitions = new ColumnDefinitions();
					columnDefinitions.Capacity = 2;
					columnDefinitions.Add(new ColumnDefinition(new GridLength(1.0, GridUnitType.Star)));
					columnDefinitions.Add(new ColumnDefinition(new GridLength(32.0, GridUnitType.Pixel)));
					grid.ColumnDefinitions = columnDefinitions;

					// This border spans both columns, so the control's background and border run
					// under the text area and the glyph column alike.
					Border background = new Border();
					grid.Children.Add(background);
					background.Name = "Background";
					nameScope?.Register("Background", background);
					// Values set at Template priority can still be overridden by styles, which is
					// how state selectors can change these parts.
					background.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					background.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
					background.SetValue(Grid.ColumnSpanProperty, 2, BindingPriority.Template);
					// These TemplateBindings follow the ComboBox's own brush, thickness and corner
					// radius, so setting them on the control restyles this border.
					background.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
					background.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
					background.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
					// A resource observable re-evaluates when the resource changes, for example
					// when the theme switches, instead of reading the value once.
					background.Bind(Layoutable.MinWidthProperty, background.GetResourceObservable("ComboBoxThemeMinWidth"), BindingPriority.Template);
					background.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));

					// This border covers the same cells as Background and is added after it, so it
					// draws on top. Because its opacity starts at 0, it shows only when a style
					// raises the opacity.
					Border highlightBackground = new Border();
					grid.Children.Add(highlightBackground);
					highlightBackground.Name = "HighlightBackground";
					nameScope?.Register("HighlightBackground", highlightBackground);
					highlightBackground.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					highlightBackground.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
					highlightBackground.SetValue(Grid.ColumnSpanProperty, 2, BindingPriority.Template);
					highlightBackground.Bind(Border.BorderThicknessProperty, highlightBackground.GetResourceObservable("ComboBoxBackgroundBorderThicknessFocused"), BindingPriority.Template);
					highlightBackground.SetValue(Visual.OpacityProperty, 0.0, BindingPriority.Template);
					highlightBackground.Bind(Border.BackgroundProperty, highlightBackground.GetResourceObservable("ComboBoxBackgroundFocused"), BindingPriority.Template);
					highlightBackground.Bind(Border.BorderBrushProperty, highlightBackground.GetResourceObservable("ComboBoxBackgroundBorderBrushFocused"), BindingPriority.Template);

					// Only Row is set, so the pill stays in the default column 0. Its opacity of 0
					// and its class name leave showing it to styles.
					Border pill = new Border();
					grid.Children.Add(pill);
					pill.Name = "Pill";
					nameScope?.Register("Pill", pill);
					pill.Classes.Add("ComboBoxItemPill");
					pill.SetValue(Layoutable.MarginProperty, new Thickness(1.0, 0.0, 0.0, 0.0), BindingPriority.Template);
					pill.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					pill.SetValue(Visual.OpacityProperty, 0.0, BindingPriority.Template);

					// The placeholder shares its cell, alignment and padding with the content
					// presenter, so the placeholder text and the selected item appear in the same
					// place.
					TextBlock placeholderTextBlock = new TextBlock();
					grid.Children.Add(placeholderTextBlock);
					placeholderTextBlock.Name = "PlaceholderTextBlock";
					nameScope?.Register("PlaceholderTextBlock", placeholderTextBlock);
					placeholderTextBlock.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					placeholderTextBlock.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
					placeholderTextBlock.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(ComboBox.HorizontalContentAlignmentProperty));
					placeholderTextBlock.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(ComboBox.VerticalContentAlignmentProperty));
					placeholderTextBlock.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
					placeholderTextBlock.Bind(TextBlock.TextProperty, new TemplateBinding(ComboBox.PlaceholderTextProperty));
					placeholderTextBlock.Bind(TextBlock.ForegroundProperty, new TemplateBinding(ComboBox.PlaceholderForegroundProperty));
					// The IsNull converter makes the placeholder visible only while
					// SelectionBoxItem is null. Once an item is selected, the placeholder hides
					// and the content presenter shows that item instead.
					placeholderTextBlock.Bind(Visual.IsVisibleProperty, new TemplateBinding(ComboBox.SelectionBoxItemProperty)
					{
						Converter = ObjectConverters.IsNull
					});

					// The presenter displays the selection box item with the ComboBox's
					// ItemTemplate, so the closed box renders the selection the same way the list
					// renders its items.
					ContentPresenter contentPresenter = new ContentPresenter();
					grid.Children.Add(contentPresenter);
					contentPresenter.Name = "ContentPresenter";
					nameScope?.Register("ContentPresenter", contentPresenter);
					contentPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ComboBox.SelectionBoxItemProperty));
					contentPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(ItemsControl.ItemTemplateProperty));
					contentPresenter.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					contentPresenter.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
					contentPresenter.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
					contentPresenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(ComboBox.HorizontalContentAlignmentProperty));
					contentPresenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(ComboBox.VerticalContentAlignmentProperty));

					// The overlay sits in the 32-pixel column with a fixed width of 30 pixels. Its
					// margins are -4 on the left and 4 on the other sides. It starts hidden, so
					// only a style can make it appear.
					Border dropDownOverlay = new Border();
					grid.Children.Add(dropDownOverlay);
					dropDownOverlay.Name = "DropDownOverlay";
					nameScope?.Register("DropDownOverlay", dropDownOverlay);
					dropDownOverlay.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					dropDownOverlay.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
					dropDownOverlay.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(0xFFFFFFu), BindingPriority.Template);
					dropDownOverlay.SetValue(Layoutable.MarginProperty, new Thickness(-4.0, 4.0, 4.0, 4.0), BindingPriority.Template);
					dropDownOverlay.SetValue(Layoutable.WidthProperty, 30.0, BindingPriority.Template);
					dropDownOverlay.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
					dropDownOverlay.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, BindingPriority.Template);

					// The glyph's font family and foreground come from resources, and its size and
					// character are fixed below.
					global::FluentAvalonia.UI.Controls.FontIcon dropDownGlyph = new global::FluentAvalonia.UI.Controls.FontIcon();
					grid.Children.Add(dropDownGlyph);
					dropDownGlyph.Name = "DropDownGlyph";
					nameScope?.Register("DropDownGlyph", dropDownGlyph);
					dropDownGlyph.Bind(global::FluentAvalonia.UI.Controls.FAIconElement.ForegroundProperty, dropDownGlyph.GetResourceObservable("ComboBoxDropDownGlyphForeground"), BindingPriority.Template);
					dropDownGlyph.Bind(Layoutable.MinHeightProperty, dropDownGlyph.GetResourceObservable("ComboBoxMinHeight"), BindingPriority.Template);
					dropDownGlyph.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					dropDownGlyph.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
					// With hit testing off, pointer input on the glyph passes through to the
					// elements beneath it.
					dropDownGlyph.SetValue(Avalonia.Input.InputElement.IsHitTestVisibleProperty, false, BindingPriority.Template);
					// A 14-pixel right margin with right alignment keeps the glyph inside the
					// 32-pixel column, away from the right edge.
					dropDownGlyph.SetValue(Layoutable.MarginProperty, new Thickness(0.0, 0.0, 14.0, 0.0), BindingPriority.Template);
					dropDownGlyph.Bind(global::FluentAvalonia.UI.Controls.FontIcon.FontFamilyProperty, dropDownGlyph.GetResourceObservable("SymbolThemeFontFamily"), BindingPriority.Template);
					dropDownGlyph.SetValue(global::FluentAvalonia.UI.Controls.FontIcon.FontSizeProperty, 12.0, BindingPriority.Template);
					dropDownGlyph.SetValue(global::FluentAvalonia.UI.Controls.FontIcon.GlyphProperty, "\uE70D", BindingPriority.Template);
					dropDownGlyph.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, BindingPriority.Template);
					dropDownGlyph.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);

					// The popup is a child of the grid, but its content is shown in a separate
					// overlay layer when it opens.
					Popup popup = new Popup();
					grid.Children.Add(popup);
					popup.Name = "PART_Popup";
					nameScope?.Register("PART_Popup", popup);
					popup.SetValue(Popup.WindowManagerAddShadowHintProperty, false, BindingPriority.Template);
					// The TwoWay binding keeps the popup and IsDropDownOpen in step both ways.
					// When a light dismiss closes the popup, false is written back to the control.
					popup.Bind(Popup.IsOpenProperty, new TemplateBinding(ComboBox.IsDropDownOpenProperty)
					{
						Mode = BindingMode.TwoWay
					});
					// Binding to the templated parent's Bounds.Width makes the drop-down at least
					// as wide as the control. For a 200-pixel control, the list is at least 200
					// pixels wide.
					popup.Bind(Layoutable.MinWidthProperty, new Binding("Bounds.Width")
					{
						RelativeSource = new RelativeSource(RelativeSourceMode.TemplatedParent)
					});
					popup.Bind(Layoutable.MaxHeightProperty, new TemplateBinding(ComboBox.MaxDropDownHeightProperty));
					// The popup is positioned relative to the Background border, which spans the
					// full width of the control.
					popup.SetValue(Popup.PlacementTargetProperty, background, BindingPriority.Template);
					popup.SetValue(Popup.IsLightDismissEnabledProperty, true, BindingPriority.Template);
					popup.SetValue(Popup.InheritsTransformProperty, true, BindingPriority.Template);

					// The popup's chrome, padding and corner radius all come from theme resources,
					// so the drop-down follows the current theme.
					global::FluentAvalonia.UI.Controls.FABorder popupBorder = new global::FluentAvalonia.UI.Controls.FABorder();
					popup.Child = popupBorder;
					popupBorder.Name = "PopupBorder";
					nameScope?.Register("PopupBorder", popupBorder);
					popupBorder.Bind(global::FluentAvalonia.UI.Controls.FABorder.BackgroundProperty, popupBorder.GetResourceObservable("ComboBoxDropDownBackground"), BindingPriority.Template);
					popupBorder.Bind(global::FluentAvalonia.UI.Controls.FABorder.BorderBrushProperty, popupBorder.GetResourceObservable("ComboBoxDropDownBorderBrush"), BindingPriority.Template);
					popupBorder.Bind(global::FluentAvalonia.UI.Controls.FABorder.BorderThicknessProperty, popupBorder.GetResourceObservable("ComboBoxDropdownBorderThickness"), BindingPriority.Template);
					popupBorder.Bind(Decorator.PaddingProperty, popupBorder.GetResourceObservable("ComboBoxDropdownBorderPadding"), BindingPriority.Template);
					popupBorder.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
					popupBorder.Bind(global::FluentAvalonia.UI.Controls.FABorder.CornerRadiusProperty, popupBorder.GetResourceObservable("OverlayCornerRadius"), BindingPriority.Template);
					popupBorder.SetValue(global::FluentAvalonia.UI.Controls.FABorder.BackgroundSizingProperty, global::FluentAvalonia.UI.Controls.BackgroundSizing.InnerBorderEdge, BindingPriority.Template);

					// These TemplateBindings read the scroll-bar visibility values set on the
					// templated control, so those settings can be applied per instance of the
					// control.
					ScrollViewer scrollViewer = new ScrollViewer();
					((Decorator)popupBorder).Child = scrollViewer;
					scrollViewer.Bind(ScrollViewer.HorizontalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.HorizontalScrollBarVisibilityProperty));
					scrollViewer.Bind(ScrollViewer.VerticalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.VerticalScrollBarVisibilityProperty));

					// The items presenter uses the control's ItemsPanel and sits inside the scroll
					// viewer, so long lists scroll within the popup's MaxHeight.
					ItemsPresenter itemsPresenter = new ItemsPresenter();
					scrollViewer.Content = itemsPresenter;
					itemsPresenter.Name = "PART_ItemsPresenter";
					nameScope?.Register("PART_ItemsPresenter", itemsPresenter);
					itemsPresenter.Bind(Layoutable.MarginProperty, itemsPresenter.GetResourceObservable("ComboBoxDropdownContentMargin"), BindingPriority.Template);
					itemsPresenter.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty));

					// The root is returned with its whole subtree attached. Parts inside the popup
					// are reachable only through its Child chain or the name scope.
					return root;
				}
			}
		}
	}
}
