/*
 * Builds the visual tree for a drop-down selection control's template and returns it. The tree is
 * an error-display wrapper around a grid that holds layered borders, placeholder text, the
 * selected item, a glyph and a popup listing the items. Build uses the service provider for two
 * things: finding the name scope that every named element is registered in, and resolving dynamic
 * resources. Each element is opened with BeginInit, filled in, attached to its parent, and closed
 * with EndInit. Nested elements close inside-out, so the grid and then the root finish last. Fixed
 * values use Template priority, so style-trigger values can override them but plain style setters
 * cannot.
 */
using System;
using System.Reactive;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Data.Core;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Styling;
using FluentAvalonia.Styling;
using FluentAvalonia.UI.Controls;
using FluentAvalonia.UI.Media;

namespace CompiledAvaloniaXaml
{
	public partial class os
	{
		private partial class XamlClosure_259
		{
			private partial class XamlClosure_260
			{
				public static object Build(IServiceProvider sp)
				{
					// Named elements are registered here so the templated control can find them by
					// exact name. With no provider, or a provider without an INameScope, a new
					// local scope is used. Those registrations then reach no one outside this
					// method.
					var nameScope = sp?.GetService(typeof(INameScope)) as INameScope ?? new NameScope();
					// With a provider, ProvideValue resolves the resource against it. Without one,
					// the extension itself serves as the binding and resolves only when applied.
					IBinding DynamicResource(string key) => sp != null ? new DynamicResourceExtension(key).ProvideValue(sp) : new DynamicResourceExtension(key);

					// The root is returned as the template's visual. It wraps the grid as its
					// content so validation errors can be shown around the whole box.
					var dataValidationErrors = new DataValidationErrors();
					dataValidationErrors.BeginInit();
					var grid = new Grid();
					grid.BeginInit();
					dataValidationErrors.Content = grid;
					// Rows are Auto, Star, Auto. Every element placed here sets row 1, so the Auto
					// rows stay empty unless other content is added to them.
					var rowDefinitions = new RowDefinitions {Capacity = 3};
					rowDefinitions.Add(new RowDefinition(new GridLength(0, GridUnitType.Auto)));
					rowDefinitions.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));
					rowDefinitions.Add(new RowDefinition(new GridLength(0, GridUnitType.Auto)));
					grid.RowDefinitions = rowDefinitions;
					// The star column takes what is left after the fixed 32-pixel glyph column.
					// For example, a 200-pixel-wide grid gives 168 to content and 32 to the glyph.
					var columnDefinitions = new ColumnDefinitions {Capacity = 2};
					columnDefinitions.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
					columnDefinitions.Add(new ColumnDefinition(new GridLength(32, GridUnitType.Pixel)));
					grid.ColumnDefinitions = columnDefinitions;

					// The base layer spans both columns of row 1. It mirrors the templated
					// control's background, border and corner radius, and it is later used as the
					// popup's placement target.
					var background = new Border();
					background.BeginInit();
					grid.Children.Add(background);
					background.Name = "Background";
					nameScope.Register("Background", background);
					background.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					background.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
					background.SetValue(Grid.ColumnSpanProperty, 2, BindingPriority.Template);
					background.Bind(Border.BackgroundProperty, new TemplateBinding(TemplatedControl.BackgroundProperty));
					background.Bind(Border.BorderBrushProperty, new TemplateBinding(TemplatedControl.BorderBrushProperty));
					background.Bind(Border.BorderThicknessProperty, new TemplateBinding(TemplatedControl.BorderThicknessProperty));
					background.Bind(Layoutable.MinWidthProperty, DynamicResource("ComboBoxThemeMinWidth"));
					background.Bind(Border.CornerRadiusProperty, new TemplateBinding(TemplatedControl.CornerRadiusProperty));
					background.EndInit();

					// Added after the base layer, so it draws above it in the same cell. Opacity 0
					// keeps it invisible unless a higher-priority value raises it, and its brushes
					// come from focus resources.
					var highlightBackground = new Border();
					highlightBackground.BeginInit();
					grid.Children.Add(highlightBackground);
					highlightBackground.Name = "HighlightBackground";
					nameScope.Register("HighlightBackground", highlightBackground);
					highlightBackground.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					highlightBackground.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
					highlightBackground.SetValue(Grid.ColumnSpanProperty, 2, BindingPriority.Template);
					highlightBackground.Bind(Border.BorderThicknessProperty, DynamicResource("ComboBoxBackgroundBorderThicknessFocused"));
					highlightBackground.SetValue(Visual.OpacityProperty, 0.0, BindingPriority.Template);
					highlightBackground.Bind(Border.BackgroundProperty, DynamicResource("ComboBoxBackgroundFocused"));
					highlightBackground.Bind(Border.BorderBrushProperty, DynamicResource("ComboBoxBackgroundBorderBrushFocused"));
					highlightBackground.EndInit();

					// The pill has no Grid.Column, so it stays in column 0 with a 1-pixel left
					// margin. It starts invisible at opacity 0, and the class name lets styles
					// target it.
					var pill = new Border();
					pill.BeginInit();
					grid.Children.Add(pill);
					pill.Name = "Pill";
					nameScope.Register("Pill", pill);
					pill.Classes.Add("ComboBoxItemPill");
					pill.SetValue(Layoutable.MarginProperty, new Thickness(1.0, 0.0, 0.0, 0.0), BindingPriority.Template);
					pill.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					pill.SetValue(Visual.OpacityProperty, 0.0, BindingPriority.Template);
					pill.EndInit();

					// Shares the cell and padding with the content presenter so the two line up.
					// IsNull makes it visible only while SelectionBoxItem is null, meaning nothing
					// is selected.
					var placeholderTextBlock = new TextBlock();
					placeholderTextBlock.BeginInit();
					grid.Children.Add(placeholderTextBlock);
					placeholderTextBlock.Name = "PlaceholderTextBlock";
					nameScope.Register("PlaceholderTextBlock", placeholderTextBlock);
					placeholderTextBlock.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					placeholderTextBlock.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
					placeholderTextBlock.Bind(Layoutable.HorizontalAlignmentProperty, new TemplateBinding(ComboBox.HorizontalContentAlignmentProperty));
					placeholderTextBlock.Bind(Layoutable.VerticalAlignmentProperty, new TemplateBinding(ComboBox.VerticalContentAlignmentProperty));
					placeholderTextBlock.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
					placeholderTextBlock.Bind(TextBlock.TextProperty, new TemplateBinding(ComboBox.PlaceholderTextProperty));
					placeholderTextBlock.Bind(TextBlock.ForegroundProperty, new TemplateBinding(ComboBox.PlaceholderForegroundProperty));
					placeholderTextBlock.Bind(Visual.IsVisibleProperty, new TemplateBinding(ComboBox.SelectionBoxItemProperty) {Converter = ObjectConverters.IsNull});
					placeholderTextBlock.EndInit();

					// Shows the current SelectionBoxItem through the control's ItemTemplate.
					// Alignment and margin are taken from the control, matching the placeholder.
					var contentPresenter = new ContentPresenter();
					contentPresenter.BeginInit();
					grid.Children.Add(contentPresenter);
					contentPresenter.Name = "ContentPresenter";
					nameScope.Register("ContentPresenter", contentPresenter);
					contentPresenter.Bind(ContentPresenter.ContentProperty, new TemplateBinding(ComboBox.SelectionBoxItemProperty));
					contentPresenter.Bind(ContentPresenter.ContentTemplateProperty, new TemplateBinding(ItemsControl.ItemTemplateProperty));
					contentPresenter.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					contentPresenter.SetValue(Grid.ColumnProperty, 0, BindingPriority.Template);
					contentPresenter.Bind(Layoutable.MarginProperty, new TemplateBinding(TemplatedControl.PaddingProperty));
					contentPresenter.Bind(ContentPresenter.HorizontalContentAlignmentProperty, new TemplateBinding(ComboBox.HorizontalContentAlignmentProperty));
					contentPresenter.Bind(ContentPresenter.VerticalContentAlignmentProperty, new TemplateBinding(ComboBox.VerticalContentAlignmentProperty));
					contentPresenter.EndInit();

					// Sits in the glyph column with a fixed width of 30. The left margin of -4
					// pulls it 4 pixels into the content column. It starts hidden, with a fixed
					// brush.
					var dropDownOverlay = new Border();
					dropDownOverlay.BeginInit();
					grid.Children.Add(dropDownOverlay);
					dropDownOverlay.Name = "DropDownOverlay";
					nameScope.Register("DropDownOverlay", dropDownOverlay);
					dropDownOverlay.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					dropDownOverlay.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
					dropDownOverlay.SetValue(Border.BackgroundProperty, new ImmutableSolidColorBrush(16777215U), BindingPriority.Template);
					dropDownOverlay.SetValue(Layoutable.MarginProperty, new Thickness(-4.0, 4.0, 4.0, 4.0), BindingPriority.Template);
					dropDownOverlay.SetValue(Layoutable.WidthProperty, 30.0, BindingPriority.Template);
					dropDownOverlay.SetValue(Visual.IsVisibleProperty, false, BindingPriority.Template);
					dropDownOverlay.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, BindingPriority.Template);
					dropDownOverlay.EndInit();

					// Hit testing is off so pointer input passes to the elements beneath. It is
					// right-aligned with a 14-pixel right margin inside the 32-pixel column, and
					// its minimum height comes from a resource.
					var dropDownGlyph = new FontIcon();
					dropDownGlyph.BeginInit();
					grid.Children.Add(dropDownGlyph);
					dropDownGlyph.Name = "DropDownGlyph";
					nameScope.Register("DropDownGlyph", dropDownGlyph);
					dropDownGlyph.Bind(FAIconElement.ForegroundProperty, DynamicResource("ComboBoxDropDownGlyphForeground"));
					dropDownGlyph.Bind(Layoutable.MinHeightProperty, DynamicResource("ComboBoxMinHeight"));
					dropDownGlyph.SetValue(Grid.RowProperty, 1, BindingPriority.Template);
					dropDownGlyph.SetValue(Grid.ColumnProperty, 1, BindingPriority.Template);
					dropDownGlyph.SetValue(InputElement.IsHitTestVisibleProperty, false, BindingPriority.Template);
					dropDownGlyph.SetValue(Layoutable.MarginProperty, new Thickness(0.0, 0.0, 14.0, 0.0), BindingPriority.Template);
					dropDownGlyph.Bind(FontIcon.FontFamilyProperty, DynamicResource("SymbolThemeFontFamily"));
					dropDownGlyph.SetValue(FontIcon.FontSizeProperty, 12.0, BindingPriority.Template);
					dropDownGlyph.SetValue(FontIcon.GlyphProperty, "\uE70D", BindingPriority.Template);
					dropDownGlyph.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Right, BindingPriority.Template);
					dropDownGlyph.SetValue(Layoutable.VerticalAlignmentProperty, VerticalAlignment.Center, BindingPriority.Template);
					dropDownGlyph.EndInit();

					// The popup sets no Grid.Row or Grid.Column, so it stays at row 0, column 0.
					// Its content is shown in its own overlay, not in the grid cell.
					var popup = new Popup();
					popup.BeginInit();
					grid.Children.Add(popup);
					popup.Name = "PART_Popup";
					nameScope.Register("PART_Popup", popup);
					popup.SetValue(Popup.WindowManagerAddShadowHintProperty, false, BindingPriority.Template);
					// TwoWay makes a popup close, for example by light dismiss, write false back
					// to IsDropDownOpen, and lets the control's flag open or close the popup.
					popup.Bind(Popup.IsOpenProperty, new TemplateBinding(ComboBox.IsDropDownOpenProperty) {Mode = BindingMode.TwoWay});
					// The path runs from the popup itself to its templated parent, then to Bounds,
					// then to the Rect's Width. The popup's minimum width therefore follows the
					// control's laid-out width: a control 240 pixels wide gives a popup at least
					// 240 wide.
					var widthPath = new CompiledBindingPathBuilder().Self().Property(StyledElement.TemplatedParentProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(Visual.BoundsProperty, PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(new ClrPropertyInfo("Width", (Func<object, object>)(o => ((Rect)o).Width), null, typeof(double)), PropertyInfoAccessorFactory.CreateInpcPropertyAccessor).Build();
					popup.Bind(Layoutable.MinWidthProperty, new CompiledBindingExtension(widthPath));
					popup.Bind(Layoutable.MaxHeightProperty, new TemplateBinding(ComboBox.MaxDropDownHeightProperty));
					// Anchoring to the base border positions the drop-down relative to the visible
					// box rather than to the popup's grid cell.
					popup.SetValue(Popup.PlacementTargetProperty, background, BindingPriority.Template);
					// Light dismiss closes the popup on an outside click. Through the two-way
					// binding above, that also clears IsDropDownOpen.
					popup.SetValue(Popup.IsLightDismissEnabledProperty, true, BindingPriority.Template);
					popup.SetValue(Popup.InheritsTransformProperty, true, BindingPriority.Template);

					// Frames the drop-down with resource-driven brush, thickness, padding and
					// corner radius. InnerBorderEdge keeps the background inside the border
					// stroke.
					var popupBorder = new FABorder();
					popupBorder.BeginInit();
					popup.Child = popupBorder;
					popupBorder.Name = "PopupBorder";
					nameScope.Register("PopupBorder", popupBorder);
					popupBorder.Bind(FABorder.BackgroundProperty, DynamicResource("ComboBoxDropDownBackground"));
					popupBorder.Bind(FABorder.BorderBrushProperty, DynamicResource("ComboBoxDropDownBorderBrush"));
					popupBorder.Bind(FABorder.BorderThicknessProperty, DynamicResource("ComboBoxDropdownBorderThickness"));
					popupBorder.Bind(Decorator.PaddingProperty, DynamicResource("ComboBoxDropdownBorderPadding"));
					popupBorder.SetValue(Layoutable.HorizontalAlignmentProperty, HorizontalAlignment.Stretch, BindingPriority.Template);
					popupBorder.Bind(FABorder.CornerRadiusProperty, DynamicResource("OverlayCornerRadius"));
					popupBorder.SetValue(FABorder.BackgroundSizingProperty, BackgroundSizing.InnerBorderEdge, BindingPriority.Template);

					var scrollViewer = new ScrollViewer();
					scrollViewer.BeginInit();
					popupBorder.Child = scrollViewer;
					// Scroll bar visibility comes from the templated control's ScrollViewer
					// attached properties. Setting those on the control changes scrolling in the
					// list.
					scrollViewer.Bind(ScrollViewer.HorizontalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.HorizontalScrollBarVisibilityProperty));
					scrollViewer.Bind(ScrollViewer.VerticalScrollBarVisibilityProperty, new TemplateBinding(ScrollViewer.VerticalScrollBarVisibilityProperty));

					// Lays out the control's items with the control's ItemsPanel. The registered
					// name must stay exactly as written for name lookups through the scope to find
					// it.
					var itemsPresenter = new ItemsPresenter();
					itemsPresenter.BeginInit();
					scrollViewer.Content = itemsPresenter;
					itemsPresenter.Name = "PART_ItemsPresenter";
					nameScope.Register("PART_ItemsPresenter", itemsPresenter);
					itemsPresenter.Bind(Layoutable.MarginProperty, DynamicResource("ComboBoxDropdownContentMargin"));
					itemsPresenter.Bind(ItemsPresenter.ItemsPanelProperty, new TemplateBinding(ItemsControl.ItemsPanelProperty));
					itemsPresenter.EndInit();

					// The closing order mirrors the nesting from inner to outer. Each parent
					// finishes initialising only after its children are complete.
					scrollViewer.EndInit();
					popupBorder.EndInit();
					popup.EndInit();
					grid.EndInit();
					dataValidationErrors.EndInit();
					// Only the root is returned. Callers reach inner elements through the names
					// registered in the scope.
					return dataValidationErrors;
				}
			}
		}
	}
}
