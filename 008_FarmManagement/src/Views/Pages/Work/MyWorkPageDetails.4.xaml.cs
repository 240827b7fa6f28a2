using System.Collections.Generic;
using FarmManagement.MauiShared.Extensions;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace FarmManagement.Views.Pages.Work
{
    public partial class MyWorkPageDetails : AwaitablePopupPage
    {
        /// <summary>
        /// Builds the card template for the task list. The factory runs once for each card, so
        /// every card gets its own controls, bindings and event subscriptions.
        /// </summary>
        private DataTemplate CreateWorkItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(10),
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto)
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(new GridLength(70)),
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(new GridLength(40))
                    }
                };
                grid.SetBinding(Element.AutomationIdProperty, new Binding("AutomationId"));
                // Paths ending in ".Value" read the Value member of the item's property, so a card
                // follows that property as it changes.
                grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor.Value"));

                var tapGesture = new TapGestureRecognizer();
                // A tap anywhere on the card registers work. The options button handles its own
                // clicks.
                tapGesture.Tapped += ButtonRegister_Clicked;
                grid.GestureRecognizers.Add(tapGesture);

                var amountLayout = new HorizontalStackLayout();
                Grid.SetRow(amountLayout, 0);
                Grid.SetColumn(amountLayout, 0);

                var amountLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    AutomationId = "Work_Picker_Amount",
                    FontAttributes = FontAttributes.Bold
                };
                amountLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
                // Shows at most two decimals and drops trailing zeros, so 12.50 shows as "12.5",
                // 3.0 as "3" and 2.456 as "2.46".
                amountLabel.SetBinding(Label.TextProperty, new Binding("Amount.Value", stringFormat: "{0:0.##}"));
                amountLayout.Children.Add(amountLabel);

                var amountUnitLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.End,
                    AutomationId = "Work_Picker_Amount_Unit",
                    FontAttributes = FontAttributes.Bold
                };
                amountUnitLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
                amountUnitLabel.SetBinding(Label.TextProperty, new Binding("AmountLabel"));
                amountLayout.Children.Add(amountUnitLabel);

                grid.Children.Add(amountLayout);

                var descriptionLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetRow(descriptionLabel, 0);
                Grid.SetColumn(descriptionLabel, 1);
                descriptionLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
                grid.Children.Add(descriptionLabel);

                var optionsLayout = new HorizontalStackLayout
                {
                    Padding = new Thickness(0, 0, 10, 0)
                };
                Grid.SetRow(optionsLayout, 0);
                // The options column spans both rows, so the button sits level with the whole card
                // and not only the description row.
                Grid.SetRowSpan(optionsLayout, 2);
                Grid.SetColumn(optionsLayout, 2);

                var optionsButton = new Button
                {
                    FontSize = 17,
                    Padding = new Thickness(13, 0, 13, 0),
                    StyleClass = new List<string> { "IconButton" },
                    Text = "\uE5D4",
                    FontFamily = "materialregular"
                };
                // The button is disabled whenever CanOpenOptions is false, so the options handler
                // is only reached for tasks that allow it.
                optionsButton.SetBinding(VisualElement.IsEnabledProperty, new Binding("CanOpenOptions.Value"));
                optionsButton.Clicked += Options_Clicked;
                optionsLayout.Children.Add(optionsButton);

                grid.Children.Add(optionsLayout);

                var timeLayout = new HorizontalStackLayout();
                Grid.SetRow(timeLayout, 1);
                Grid.SetColumn(timeLayout, 1);

                var startTimeLabel = new Label();
                // The start time shows only when the item reports Started, whatever StartTime
                // holds. The stop label below follows Ended in the same way.
                startTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Started.Value"));
                startTimeLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
                // The colon is escaped so the format reads it as a literal separator, giving for
                // example "07:05".
                startTimeLabel.SetBinding(Label.TextProperty, new Binding("StartTime.Value", stringFormat: "{0:hh\\:mm}"));
                timeLayout.Children.Add(startTimeLabel);

                var separatorLabel = new Label
                {
                    Text = " - "
                };
                separatorLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
                timeLayout.Children.Add(separatorLabel);

                var stopTimeLabel = new Label();
                stopTimeLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Ended.Value"));
                stopTimeLabel.SetBinding(Label.TextColorProperty, new Binding("TextColor.Value"));
                stopTimeLabel.SetBinding(Label.TextProperty, new Binding("StopTime.Value", stringFormat: "{0:hh\\:mm}"));
                timeLayout.Children.Add(stopTimeLabel);

                grid.Children.Add(timeLayout);

                // The Border adds the rounded outline and keeps a 7-unit gap at each side of the
                // card.
                return new Border
                {
                    Margin = new Thickness(7, 0, 7, 0),
                    StrokeShape = new RoundRectangle { CornerRadius = new CornerRadius(10) },
                    Content = grid
                };
            });
        }
    }
}
