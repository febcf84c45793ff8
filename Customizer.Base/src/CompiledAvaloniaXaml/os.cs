/*
 * Builds the visual tree of a tab view template: an outer two-row grid whose auto-height top row
 * holds a four-column tab strip and whose star row below shows the selected tab's content. Build
 * reads an optional name scope from the service provider and registers each named part in it, so
 * the templated control can look those parts up by name. Each part's properties are template-bound
 * to properties of the templated TabView, bound to theme resources, or set as fixed values at
 * template priority. The nested setter helpers bind a value when a binding is supplied and
 * otherwise assign it directly at the given priority.
 */
namespace CompiledAvaloniaXaml;

public partial class os
{
    private partial class XamlClosure_111
    {
        private partial class XamlClosure_112
        {
            /// <summary>
            /// Returns the root grid with its whole subtree attached. Each element is added to its
            /// parent before its own properties are set, and its EndInit runs only after all of its
            /// children are finished.
            /// </summary>
            public static object Build(global::System.IServiceProvider param)
            {
                // A null provider, or one without an INameScope, leaves nameScope null. Every
                // Register call below is then skipped, so no part can be found by name.
                var nameScope = param?.GetService(typeof(global::Avalonia.Controls.INameScope)) as global::Avalonia.Controls.INameScope;
                var obj = new global::Avalonia.Controls.Grid();
                // Starts an init batch that the EndInit just before the return closes. Each nested
                // element opens and closes its own batch inside this one.
                obj.BeginInit();
                // Row 0 sizes to the tab strip's height and row 1 takes all remaining height. For
                // example, a 400-pixel-tall control with a 32-pixel strip leaves 368 pixels for
                // tab content.
                obj.RowDefinitions = new global::Avalonia.Controls.RowDefinitions {
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto)),
                    new global::Avalonia.Controls.RowDefinition(new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star))
                };
                // The tab strip grid sets no Grid.Row, so it sits in row 0 of the outer grid.
                var obj3 = new global::Avalonia.Controls.Grid();
                obj3.BeginInit();
                obj.Children.Add(obj3);
                obj3.Name = "TabContainerGrid";
                nameScope?.Register("TabContainerGrid", obj3);
                // The strip's background follows the templated control's Background, so changing
                // that property on the control repaints the strip.
                obj3.Bind(global::Avalonia.Controls.Panel.BackgroundProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BackgroundProperty).ProvideValue());
                // Columns 0 to 2 size to their content and column 3 takes what is left. The
                // columns hold the header, the tab list, the add button and the footer. Values are
                // set at template priority, so a local value set on a column later overrides them.
                var column0 = new global::Avalonia.Controls.ColumnDefinition();
                column0.SetValue(global::Avalonia.Controls.ColumnDefinition.WidthProperty, new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto), global::Avalonia.Data.BindingPriority.Template);
                // Keeps column 0 at least 2 pixels wide even when the header presenter is empty.
                column0.SetValue(global::Avalonia.Controls.ColumnDefinition.MinWidthProperty, 2d, global::Avalonia.Data.BindingPriority.Template);
                obj3.ColumnDefinitions.Add(column0);
                var column1 = new global::Avalonia.Controls.ColumnDefinition();
                column1.SetValue(global::Avalonia.Controls.ColumnDefinition.WidthProperty, new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto), global::Avalonia.Data.BindingPriority.Template);
                obj3.ColumnDefinitions.Add(column1);
                var column2 = new global::Avalonia.Controls.ColumnDefinition();
                column2.SetValue(global::Avalonia.Controls.ColumnDefinition.WidthProperty, new global::Avalonia.Controls.GridLength(0, global::Avalonia.Controls.GridUnitType.Auto), global::Avalonia.Data.BindingPriority.Template);
                obj3.ColumnDefinitions.Add(column2);
                var column3 = new global::Avalonia.Controls.ColumnDefinition();
                column3.SetValue(global::Avalonia.Controls.ColumnDefinition.WidthProperty, new global::Avalonia.Controls.GridLength(1, global::Avalonia.Controls.GridUnitType.Star), global::Avalonia.Data.BindingPriority.Template);
                obj3.ColumnDefinitions.Add(column3);

                // A 1-pixel line along the bottom of column 0, under the header. It sets no
                // Grid.Column, so the default column 0 applies.
                var leftBorderLine = new global::Avalonia.Controls.Border();
                leftBorderLine.BeginInit();
                obj3.Children.Add(leftBorderLine);
                leftBorderLine.Name = "LeftBottomBorderLine";
                nameScope?.Register("LeftBottomBorderLine", leftBorderLine);
                // A dynamic resource reference, so the line's brush updates when the theme
                // resource changes.
                leftBorderLine.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewBorderBrush"));
                leftBorderLine.SetValue(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Thickness(1, 1, 1, 1), global::Avalonia.Data.BindingPriority.Template);
                // A height of 1 combined with bottom alignment makes this border act as a thin
                // horizontal rule rather than a box around the cell.
                leftBorderLine.SetValue(global::Avalonia.Layout.Layoutable.HeightProperty, 1d, global::Avalonia.Data.BindingPriority.Template);
                leftBorderLine.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Bottom, global::Avalonia.Data.BindingPriority.Template);
                leftBorderLine.EndInit();

                // A second bottom rule for the right side of the strip. Together with the left
                // rule it leaves column 1, where the tab list sits, without a line underneath.
                var rightBorderLine = new global::Avalonia.Controls.Border();
                rightBorderLine.BeginInit();
                obj3.Children.Add(rightBorderLine);
                rightBorderLine.Name = "RightBottomBorderLine";
                nameScope?.Register("RightBottomBorderLine", rightBorderLine);
                rightBorderLine.Bind(global::Avalonia.Controls.Border.BorderBrushProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewBorderBrush"));
                rightBorderLine.SetValue(global::Avalonia.Controls.Border.BorderThicknessProperty, new global::Avalonia.Thickness(1, 1, 1, 1), global::Avalonia.Data.BindingPriority.Template);
                rightBorderLine.SetValue(global::Avalonia.Layout.Layoutable.HeightProperty, 1d, global::Avalonia.Data.BindingPriority.Template);
                // Column 2 with a span of 2 covers both the add-button column and the star footer
                // column. The rule therefore reaches the right edge however wide the control is.
                rightBorderLine.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                rightBorderLine.SetValue(global::Avalonia.Controls.Grid.ColumnSpanProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                rightBorderLine.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Bottom, global::Avalonia.Data.BindingPriority.Template);
                rightBorderLine.EndInit();

                var obj4 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                obj4.BeginInit();
                obj3.Children.Add(obj4);
                obj4.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 0, global::Avalonia.Data.BindingPriority.Template);
                obj4.Name = "LeftContentPresenter";
                nameScope?.Register("LeftContentPresenter", obj4);
                // Shows the TabView's TabStripHeader in column 0. The helper binds it when the
                // template binding is non-null and otherwise sets Content directly.
                DynamicSetters_113.DynamicSetter_1(obj4, global::Avalonia.Data.BindingPriority.Template, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.TabStripHeaderProperty).ProvideValue());
                obj4.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.TabStripHeaderTemplateProperty).ProvideValue());
                obj4.EndInit();

                // The list that shows the tabs themselves, in column 1. Its items, item template,
                // padding and drag, drop and reorder switches are all template-bound to the
                // matching TabView properties.
                var obj5 = new global::FluentAvalonia.UI.Controls.Primitives.TabViewListView();
                obj5.BeginInit();
                obj3.Children.Add(obj5);
                obj5.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                obj5.Name = "TabListView";
                nameScope?.Register("TabListView", obj5);
                ((global::Avalonia.Controls.Primitives.TemplatedControl)obj5).Bind(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue());
                ((global::Avalonia.Controls.ItemsControl)obj5).Bind(global::Avalonia.Controls.ItemsControl.ItemsSourceProperty, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.TabItemsProperty).ProvideValue());
                ((global::Avalonia.Controls.ItemsControl)obj5).Bind(global::Avalonia.Controls.ItemsControl.ItemTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.TabItemTemplateProperty).ProvideValue());
                ((global::FluentAvalonia.UI.Controls.Primitives.TabViewListView)obj5).Bind(global::FluentAvalonia.UI.Controls.Primitives.TabViewListView.CanReorderItemsProperty, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.CanReorderTabsProperty).ProvideValue());
                ((global::FluentAvalonia.UI.Controls.Primitives.TabViewListView)obj5).Bind(global::FluentAvalonia.UI.Controls.Primitives.TabViewListView.CanDragItemsProperty, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.CanDragTabsProperty).ProvideValue());
                ((global::FluentAvalonia.UI.Controls.Primitives.TabViewListView)obj5).Bind(global::Avalonia.Input.DragDrop.AllowDropProperty, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.AllowDropTabsProperty).ProvideValue());
                obj5.EndInit();

                var obj6 = new global::Avalonia.Controls.Border();
                obj6.BeginInit();
                obj3.Children.Add(obj6);
                // Visibility goes through a binding path: the border itself, then its
                // TemplatedParent, then IsAddTabButtonVisible on that parent. If the templated
                // parent is not a TabView, the path cannot resolve that property.
                obj6.Bind(global::Avalonia.Visual.IsVisibleProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindingExtension(new global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.CompiledBindingPathBuilder().Self().Property(global::Avalonia.StyledElement.TemplatedParentProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Property(global::FluentAvalonia.UI.Controls.TabView.IsAddTabButtonVisibleProperty, global::Avalonia.Markup.Xaml.MarkupExtensions.CompiledBindings.PropertyInfoAccessorFactory.CreateAvaloniaPropertyAccessor).Build()));
                obj6.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 2, global::Avalonia.Data.BindingPriority.Template);
                // Passes the templated control's Padding to the border, so the add button gets the
                // same inset as the tab list.
                obj6.Bind(global::Avalonia.Controls.Decorator.PaddingProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.PaddingProperty).ProvideValue());
                obj6.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Stretch, global::Avalonia.Data.BindingPriority.Template);
                var addButton = new global::Avalonia.Controls.Button();
                addButton.BeginInit();
                // The button is the border's only child, so hiding the border also hides the
                // button.
                obj6.Child = addButton;
                addButton.Name = "AddButton";
                nameScope?.Register("AddButton", addButton);
                addButton.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                addButton.SetValue(global::Avalonia.Layout.Layoutable.VerticalAlignmentProperty, global::Avalonia.Layout.VerticalAlignment.Center, global::Avalonia.Data.BindingPriority.Template);
                // The content is a fixed string set at template priority. A local value set on the
                // button overrides it.
                addButton.SetValue<object?>(global::Avalonia.Controls.ContentControl.ContentProperty, "\ue710", global::Avalonia.Data.BindingPriority.Template);
                // Clicking the button runs the TabView's AddTabButtonCommand. The next line
                // supplies the parameter for that command.
                addButton.Bind(global::Avalonia.Controls.Button.CommandProperty, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.AddTabButtonCommandProperty).ProvideValue());
                DynamicSetters_113.DynamicSetter_2(addButton, global::Avalonia.Data.BindingPriority.Template, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.AddTabButtonCommandParameterProperty).ProvideValue());
                // A static resource is resolved once, through the service provider, while the tree
                // is being built. Unlike the dynamic resources here, later changes to it are not
                // picked up.
                DynamicSetters_113.DynamicSetter_3(addButton, global::Avalonia.Data.BindingPriority.Template, new global::Avalonia.Markup.Xaml.MarkupExtensions.StaticResourceExtension("TabViewButtonStyle").ProvideValue(param));
                addButton.EndInit();
                // The button's batch closes before its parent border's batch, matching the order
                // in which they were opened.
                obj6.EndInit();

                // Shows the TabView's TabStripFooter in the star column 3, stretched to fill it.
                var obj7 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                obj7.BeginInit();
                obj3.Children.Add(obj7);
                obj7.SetValue(global::Avalonia.Controls.Grid.ColumnProperty, 3, global::Avalonia.Data.BindingPriority.Template);
                obj7.Name = "RightContentPresenter";
                nameScope?.Register("RightContentPresenter", obj7);
                obj7.SetValue(global::Avalonia.Layout.Layoutable.HorizontalAlignmentProperty, global::Avalonia.Layout.HorizontalAlignment.Stretch, global::Avalonia.Data.BindingPriority.Template);
                DynamicSetters_113.DynamicSetter_1(obj7, global::Avalonia.Data.BindingPriority.Template, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.TabStripFooterProperty).ProvideValue());
                obj7.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentTemplateProperty, new global::Avalonia.Data.TemplateBinding(global::FluentAvalonia.UI.Controls.TabView.TabStripFooterTemplateProperty).ProvideValue());
                obj7.EndInit();
                // Closes the tab strip grid's batch only after all six of its children are
                // complete.
                obj3.EndInit();

                // Presenter for the selected tab's content. It is a child of the outer grid and
                // placed in row 1, below the strip.
                var obj8 = new global::Avalonia.Controls.Presenters.ContentPresenter();
                obj8.BeginInit();
                obj.Children.Add(obj8);
                obj8.Name = "TabContentPresenter";
                nameScope?.Register("TabContentPresenter", obj8);
                obj8.SetValue(global::Avalonia.Controls.Grid.RowProperty, 1, global::Avalonia.Data.BindingPriority.Template);
                // The content background comes from a theme resource rather than from the
                // control's Background, which the strip uses.
                obj8.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.BackgroundProperty, new global::Avalonia.Markup.Xaml.MarkupExtensions.DynamicResourceExtension("TabViewItemHeaderBackgroundSelected"));
                obj8.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.BorderBrushProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderBrushProperty).ProvideValue());
                obj8.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.BorderThicknessProperty, new global::Avalonia.Data.TemplateBinding(global::Avalonia.Controls.Primitives.TemplatedControl.BorderThicknessProperty).ProvideValue());
                obj8.EndInit();
                obj.EndInit();
                // The caller receives the root grid with every batch closed and every named part
                // registered, when a name scope exists.
                return obj;
            }

            private partial class DynamicSetters_113
            {
                /// <summary>
                /// Sets Content on a presenter. A non-null binding is attached with Bind and the
                /// method returns early. Otherwise the null value is assigned at the given
                /// priority, which leaves Content as null.
                /// </summary>
                public static void DynamicSetter_1(global::Avalonia.Controls.Presenters.ContentPresenter node, global::Avalonia.Data.BindingPriority priority, global::Avalonia.Data.IBinding? binding)
                {
                    if (binding != null)
                    {
                        node.Bind(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, binding);
                        return;
                    }
                    // Reached only when binding is null, so this stores a null Content at the
                    // caller's priority.
                    node.SetValue<object?>(global::Avalonia.Controls.Presenters.ContentPresenter.ContentProperty, binding, priority);
                }

                /// <summary>
                /// Works the same way as the content helper but targets Button.CommandParameter. It
                /// binds when a binding is given and otherwise stores null at the given priority.
                /// </summary>
                public static void DynamicSetter_2(global::Avalonia.Controls.Button node, global::Avalonia.Data.BindingPriority priority, global::Avalonia.Data.IBinding? binding)
                {
                    if (binding != null)
                    {
                        node.Bind(global::Avalonia.Controls.Button.CommandParameterProperty, binding);
                        return;
                    }
                    // Reached only for a null binding, which leaves the command parameter null at
                    // the caller's priority.
                    node.SetValue<object?>(global::Avalonia.Controls.Button.CommandParameterProperty, binding, priority);
                }
            }
        }
    }
}
