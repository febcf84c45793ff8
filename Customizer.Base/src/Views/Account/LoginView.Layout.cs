/*
 * Builds the login view's whole visual tree in code and makes it the view's content. A header with
 * a logo sits above a master Transitioner. That Transitioner holds five slides: sign-in,
 * create-account, progress, message and forgot-password. The sign-in and create-account slides
 * each host their own nested Transitioner of three step slides. Local helper functions build the
 * repeated pieces and register named controls in one shared NameScope. That scope is attached to
 * the view and completed only after every control exists.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Customizer.Components.Transitions;
using Customizer.ViewModels.Account;
using FluentAvalonia.UI.Controls;
using ReactiveUI;
using System;
using System.Reactive;
using static Customizer.ViewModels.Account.LoginViewModel;

namespace Customizer.Views.Account;
using Control = Avalonia.Controls.Control;
public partial class LoginView : ViewBase<LoginViewModel>
{
    /// <summary>
    /// Creates every control, lays them out in grids and sets Content, with no XAML involved. All
    /// named elements go into the single scope created below.
    /// </summary>
    private void InitializeLayout()
    {
        // The local helpers close over this one scope, so every name registered anywhere in the
        // tree must be unique across all slides, not just within one slide.
        var scope = new NameScope();

        // Sets the element's Name and registers it under that name in the shared scope. It returns
        // the same instance, so it can wrap an object initializer inline.
        T Named<T>(T element, string name) where T : StyledElement
        {
            element.Name = name;
            scope.Register(name, element);
            return element;
        }

        // Titles are never registered by name, so their text is fixed here. The style comes from a
        // DynamicResource binding, so it follows the resource if the theme changes.
        TextBlock Title(string text, int row)
        {
            var title = new TextBlock { Margin = new Thickness(10), Text = text };
            Grid.SetRow(title, row);
            title.Bind(StyledElement.ThemeProperty, new DynamicResourceExtension("SubtitleTextBlockStyle"));
            return title;
        }

        // The caption is registered by name but created without text. It shows nothing until its
        // Text is set through that name.
        TextBlock Caption(string name, int row, bool wrap)
        {
            var caption = Named(new TextBlock { Margin = new Thickness(10) }, name);
            if (wrap)
                caption.TextWrapping = TextWrapping.Wrap;
            Grid.SetRow(caption, row);
            return caption;
        }

        // Builds a text box with a red validation line directly below it, both named. They are
        // stacked in a panel placed at the given grid row. For passwords, PasswordChar masks the
        // input and the revealPasswordButton class asks the Fluent TextBox template for its
        // show-password toggle.
        StackPanel Field(int row, string name, string watermark, string validationName, bool isPassword)
        {
            var box = Named(new TextBox { FontSize = 16, Watermark = watermark }, name);
            if (isPassword)
            {
                box.Classes.Add("revealPasswordButton");
                box.PasswordChar = '*';
            }

            var validation = Named(new TextBlock { Foreground = Brushes.Red }, validationName);
            validation.Bind(StyledElement.ThemeProperty, new DynamicResourceExtension("CaptionTextBlockStyle"));

            var panel = new StackPanel { Margin = new Thickness(10) };
            Grid.SetRow(panel, row);
            panel.Children.Add(box);
            panel.Children.Add(validation);
            return panel;
        }

        // A left-aligned button for secondary navigation such as "Need an account?". It is placed
        // directly in the form's row.
        Button LinkButton(string name, string content, int row)
        {
            var button = Named(new Button
            {
                Content = content,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(10)
            }, name);
            Grid.SetRow(button, row);
            return button;
        }

        // Accent buttons become IsDefault, so Enter activates them. All others become IsCancel, so
        // Escape activates them.
        Button ActionButton(string name, string content, bool isAccent)
        {
            var button = Named(new Button
            {
                Content = content,
                Margin = new Thickness(10),
                Padding = new Thickness(50, 5)
            }, name);
            if (isAccent)
            {
                button.Classes.Add("accent");
                button.IsDefault = true;
            }
            else
            {
                button.IsCancel = true;
            }
            return button;
        }

        // Two Auto columns. Back keeps the default column 0 and next is moved to column 1, so back
        // is always left of next. The whole pair is right-aligned in its row.
        Grid ButtonRow(int row, bool alignBottom, Button back, Button next)
        {
            var grid = new Grid
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                ColumnDefinitions = new ColumnDefinitions("Auto,Auto")
            };
            if (alignBottom)
                grid.VerticalAlignment = VerticalAlignment.Bottom;
            Grid.SetRow(grid, row);
            Grid.SetColumn(next, 1);
            grid.Children.Add(back);
            grid.Children.Add(next);
            return grid;
        }

        // The rows string is parsed into row definitions. For example, "Auto,Auto,Auto,*,Auto"
        // gives five rows where row 3 takes the spare height and row 4 ends up at the bottom.
        // Children must already carry their own Grid.Row, since this only adds them.
        Grid Form(string rows, params Control[] children)
        {
            var grid = new Grid { Margin = new Thickness(10), RowDefinitions = new RowDefinitions(rows) };
            grid.Children.AddRange(children);
            return grid;
        }

        ScrollViewer Scroll(Control content) =>
            new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = content };

        // A step slide fades in both directions, and its content is wrapped in a vertical
        // ScrollViewer so tall forms stay reachable. The given effect kind is added as the slide's
        // opening effect.
        TransitionerSlide Slide(string name, TransitionEffectKind kind, Control content)
        {
            var slide = Named(new TransitionerSlide
            {
                ForwardWipe = new FadeWipe(),
                BackwardWipe = new FadeWipe(),
                Content = Scroll(content)
            }, name);
            slide.OpeningEffects.Add(new TransitionEffect { Kind = kind });
            return slide;
        }

        // Master slides get no scroll wrapper here and an opening effect of kind None, supplied
        // through the extension's ProvideValue with a null service provider. Callers set the wipes
        // per slide.
        TransitionerSlide MasterSlide(string name, object content)
        {
            var slide = Named(new TransitionerSlide { Content = content }, name);
            slide.SetValue(TransitioningContentBase.OpeningEffectProperty,
                new TransitionEffectExtension(TransitionEffectKind.None).ProvideValue(null!));
            return slide;
        }

        // Slides are added to Items in argument order, so the argument order fixes each slide's
        // position in the host.
        Transitioner SlideHost(string name, params TransitionerSlide[] slides)
        {
            var host = Named(new Transitioner { AutoApplyTransitionOrigins = true }, name);
            foreach (var slide in slides)
                host.Items.Add(slide);
            return host;
        }

        // Header
        var header = new StackPanel();
        // The logo is loaded from a bundled asset through AssetLoader. Focusable is false so
        // keyboard navigation skips it.
        header.Children.Add(Named(new Image
        {
            Margin = new Thickness(15, 20, 20, 5),
            Width = 150,
            HorizontalAlignment = HorizontalAlignment.Left,
            Focusable = false,
            Source = new Bitmap(AssetLoader.Open(new Uri("avares://Customizer.Base/Assets/RemoteIQ_Logo_Web_W.png")))
        }, "HeaderImage"));
        header.Children.Add(new Separator { Margin = new Thickness(20, 0, 20, 0) });

        // Sign in
        var signInNext = ActionButton("SignInEmailNext", "Next", true);
        // This button sits directly in the form instead of a ButtonRow, so its alignment and row
        // are set by hand. Row 4 is the last Auto row after the star spacer in row 3.
        signInNext.VerticalAlignment = VerticalAlignment.Bottom;
        signInNext.HorizontalAlignment = HorizontalAlignment.Right;
        Grid.SetRow(signInNext, 4);

        // Rows are title 0, email 1, link 2, star spacer 3 and Next 4.
        var signInEmailSlide = Slide("SignInEmailSlide", TransitionEffectKind.SlideInFromLeft, Form("Auto,Auto,Auto,*,Auto",
            Title("Sign in", 0),
            Field(1, "SignInEmail", "Email", "SignInEmailValidation", false),
            LinkButton("SignInNeedAccount", "Need an account?", 2),
            signInNext));

        // Rows are caption 0, title 1, password 2, forgot link 3, star spacer 4 and buttons 5.
        var signInPassSlide = Slide("SignInPassSlide", TransitionEffectKind.SlideInFromRight, Form("Auto,Auto,Auto,Auto,*,Auto",
            Caption("SignInPassSlideHeader", 0, false),
            Title("Enter password", 1),
            Field(2, "SignInPassword", "Password", "SignInPasswordValidation", true),
            LinkButton("SignInForgotPasswordButton", "Forgot my password", 3),
            ButtonRow(5, true,
                ActionButton("SignInPassSlideBack", "Back", false),
                ActionButton("SignInManuallyButton", "Sign in", true))));

        var signInVerifySlide = Slide("SignInVerifySlide", TransitionEffectKind.SlideInFromBottom, Form("Auto,Auto,Auto,Auto,*,Auto",
            Title("Verify account", 0),
            Caption("SignInVerifySubHeader", 1, true),
            Field(2, "SignInVerifyCode", "Verification Code", "SignInVerifyValidation", false),
            LinkButton("SignInVerifyResendButton", "Resend code", 3),
            ButtonRow(5, false,
                ActionButton("SignInVerifyCancelButton", "Back", false),
                ActionButton("SignInVerifySubmitButton", "Verify", true))));

        // The nested host orders the steps as email, password, verify. Only the forward wipe is
        // set on this master slide.
        var masterSignInSlide = MasterSlide("MasterSignInSlide",
            SlideHost("SignInTransitioner", signInEmailSlide, signInPassSlide, signInVerifySlide));
        masterSignInSlide.ForwardWipe = new FadeWipe();

        // Create account
        var createAccountNext = ActionButton("CreateAccountNext", "Next", true);
        createAccountNext.HorizontalAlignment = HorizontalAlignment.Right;
        // Unlike the sign-in Next button, no VerticalAlignment is set here. It still lands at the
        // bottom because row 5 follows the star row 4.
        Grid.SetRow(createAccountNext, 5);

        // Rows are title 0, name 1, email 2, link 3, star spacer 4 and Next 5.
        var createAccountEmailSlide = Slide("CreateAccountEmailSlide", TransitionEffectKind.SlideInFromLeft, Form("Auto,Auto,Auto,Auto,*,Auto",
            Title("Create account", 0),
            Field(1, "CreateAccountName", "Name", "CreateAccountNameValidation", false),
            Field(2, "CreateAccountEmail", "Email", "CreateAccountEmailValidation", false),
            LinkButton("CreateAccountAlreadyHaveAccount", "Already have an account?", 3),
            createAccountNext));

        // Rows are caption 0, title 1, password 2, confirmation 3, star spacer 4 and buttons 5.
        var createAccountPasswordSlide = Slide("CreateAccountPasswordSlide", TransitionEffectKind.SlideInFromRight, Form("Auto,Auto,Auto,Auto,*,Auto",
            Caption("CreateAccountPasswordHeader", 0, false),
            Title("Create a password", 1),
            Field(2, "CreateAccountNewPassword", "Password", "CreateAccountNewPasswordValidation", true),
            Field(3, "CreateAccountConfirmNewPassword", "Confirm Password", "CreateAccountConfirmNewPasswordValidation", true),
            ButtonRow(5, false,
                ActionButton("CreateAccountPasswordSlideBack", "Back", false),
                ActionButton("CreateAccountPasswordSubmit", "Submit", true))));

        var createAccountVerifySlide = Slide("CreateAccountVerifySlide", TransitionEffectKind.SlideInFromBottom, Form("Auto,Auto,Auto,Auto,*,Auto",
            Title("Verify account", 0),
            Caption("CreateAccountVerifySubHeader", 1, true),
            Field(2, "CreateAccountVerifyCode", "Verification Code", "CreateAccountVerifyValidation", false),
            LinkButton("CreateAccountVerifyResendButton", "Resend code", 3),
            ButtonRow(5, true,
                ActionButton("CreateAccountVerifyCancelButton", "Back", false),
                ActionButton("CreateAccountVerifySubmitButton", "Verify", true))));

        var masterCreateAccountSlide = MasterSlide("MasterCreateAccountSlide",
            SlideHost("CreateAccountTransitioner", createAccountEmailSlide, createAccountPasswordSlide, createAccountVerifySlide));
        // Only the backward wipe is set on this master slide. The forward wipe keeps whatever
        // default the slide has.
        masterCreateAccountSlide.BackwardWipe = new FadeWipe();

        // Progress
        var progressPanel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        // The bar is indeterminate, so it animates continuously and its Value of 0 is not shown as
        // progress.
        progressPanel.Children.Add(new ProgressBar
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(10),
            Width = 100,
            IsIndeterminate = true,
            Value = 0
        });
        progressPanel.Children.Add(Named(new TextBlock
        {
            Margin = new Thickness(10),
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Center
        }, "ProgressSlideTextBlock"));

        // A single star row centers the spinner and the named status text in the available space.
        var masterProgressSlide = MasterSlide("MasterProgressSlide", Scroll(Form("*", progressPanel)));
        // Marks the progress slide as the current slide. It is therefore the starting state of the
        // master host rather than the sign-in slide listed first.
        masterProgressSlide.State = TransitionerSlideState.Current;
        masterProgressSlide.ForwardWipe = new FadeWipe();
        masterProgressSlide.BackwardWipe = new FadeWipe();

        // Message
        var messagePanel = new StackPanel
        {
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center
        };
        // The Viewbox scales the named icon element to fit 60 by 60, whatever size the icon source
        // has.
        messagePanel.Children.Add(new Viewbox
        {
            Width = 60,
            Height = 60,
            VerticalAlignment = VerticalAlignment.Center,
            HorizontalAlignment = HorizontalAlignment.Center,
            Margin = new Thickness(10),
            Child = Named(new FAIconSourceElement(), "MessageSlideIcon")
        });
        messagePanel.Children.Add(Named(new TextBlock
        {
            Margin = new Thickness(10),
            TextWrapping = TextWrapping.Wrap,
            TextAlignment = TextAlignment.Center
        }, "MessageSlideTextBlock"));

        // A single Auto column holding only OK. It is placed in row 1 of the message form's
        // "*,Auto" rows, below the centered message.
        var messageButtons = new Grid
        {
            ColumnDefinitions = new ColumnDefinitions("Auto"),
            VerticalAlignment = VerticalAlignment.Bottom,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        Grid.SetRow(messageButtons, 1);
        messageButtons.Children.Add(ActionButton("MessageSlideOkButton", "OK", true));

        var masterMessageSlide = MasterSlide("MasterMessageSlide", Scroll(Form("*,Auto", messagePanel, messageButtons)));
        masterMessageSlide.ForwardWipe = new FadeWipe();
        masterMessageSlide.BackwardWipe = new FadeWipe();

        // Forgot password
        var masterForgotPasswordSlide = MasterSlide("MasterForgotPasswordSlide", Scroll(Form("Auto,Auto,Auto,Auto,Auto,*,Auto",
            Title("Create a new password", 0),
            Caption("ForgotPasswordSubHeader", 1, true),
            Field(2, "ForgotPasswordVerifyCode", "Verification Code", "ForgotPasswordVerifyCodeValidation", false),
            Field(3, "ForgotPasswordNewPassword", "New Password", "ForgotPasswordNewPasswordValidation", true),
            Field(4, "ForgotPasswordConfirmNewPassword", "Confirm Password", "ForgotPasswordConfirmNewPasswordValidation", true),
            ButtonRow(6, true,
                ActionButton("ForgotPasswordSlideCancel", "Cancel", false),
                ActionButton("ForgotPasswordSubmit", "Update Password", true)))));
        // Rows are title 0, caption 1, code 2, new password 3, confirmation 4, star spacer 5 and
        // buttons 6. The slide uses the MasterSlide helper with its own scroll wrapper, as the
        // progress and message slides do.
        masterForgotPasswordSlide.ForwardWipe = new FadeWipe();
        masterForgotPasswordSlide.BackwardWipe = new FadeWipe();

        // Order of the master slides: sign-in, create account, progress, message, forgot password.
        var transitionMaster = SlideHost("TransitionMaster",
            masterSignInSlide,
            masterCreateAccountSlide,
            masterProgressSlide,
            masterMessageSlide,
            masterForgotPasswordSlide);
        // Row 1 is the star row of the root grid, so the slides fill everything below the
        // Auto-height header in row 0.
        Grid.SetRow(transitionMaster, 1);

        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,*") };
        root.Children.Add(header);
        root.Children.Add(transitionMaster);

        Content = root;
        // The scope is attached to the view and then completed, after every Named call above. Any
        // new named element must be created before these lines so it is part of the completed
        // scope.
        NameScope.SetNameScope(this, scope);
        scope.Complete();
    }
}
