/*
 * Runs the sign-in dialog, which either resumes a remembered session or logs in with typed
 * credentials, and sets DialogResult to true on success. The constructor loads the remembered
 * email and token. On Loaded, a stored token is placed in Session and checked with a heartbeat
 * before the form is offered. DoLogin, reached from the button or Enter in the password box, calls
 * the API, rejects inactive subscriptions, then saves or clears the remembered credentials.
 * SetBusy and ShowError keep the controls and the message line in step with each attempt.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace RLMacroStudio;

public partial class LoginWindow : Window
{
    public LoginWindow()
    {
        InitializeComponent();
        // Prefill the remembered email and try auto-login.
        var (email, token) = RememberStore.Load();
        if (!string.IsNullOrEmpty(email)) { EmailBox.Text = email; RememberCheck.IsChecked = true; }

        // The returned task is discarded, so DoLogin has to catch its own exceptions, which its
        // final catch-all does.
        PassBox.KeyDown += (s, e) => { if (e.Key == Key.Enter) DoLogin(); };
        EmailBox.KeyDown += (s, e) => { if (e.Key == Key.Enter) PassBox.Focus(); };

        // Auto-login runs after Loaded so the busy label is visible and DialogResult is set only
        // on a shown dialog.
        Loaded += async (s, e) =>
        {
            if (!string.IsNullOrEmpty(token))
            {
                SetBusy(true, "Signing you in...");
                Session.Token = token; Session.Email = email;
                try
                {
                    // A good heartbeat alone is not enough; if the device isn't bound, the user
                    // falls through to the normal form.
                    if (await ApiClient.HeartbeatAsync() && Session.DeviceBound) { DialogResult = true; return; }
                }
                catch (ApiException ex) when (ex.UpdateRequired) { UpdatePrompt.ShowAndExit(); return; }
                catch (ApiException ex) when (ex.SignedOut)
                {
                    // Dropping the stored token stops later starts from retrying a session the
                    // server has ended.
                    RememberStore.Clear();
                    if (ex.Code == "device_unlinked") ShowError(ex.Message);
                }
                catch { /* offline — let them log in so they get the proper message */ }
                SetBusy(false);
            }
            // With the email prefilled, the cursor goes straight to the password.
            if (string.IsNullOrEmpty(EmailBox.Text)) EmailBox.Focus(); else PassBox.Focus();
        };
    }

    private async void LoginBtn_Click(object sender, RoutedEventArgs e) => await DoLogin();

    private async Task DoLogin()
    {
        string email = EmailBox.Text.Trim(), pass = PassBox.Password;
        // Only the email is trimmed; the password is sent exactly as typed.
        if (email.Length == 0 || pass.Length == 0) { ShowError("Enter your email and password."); return; }
        SetBusy(true, "Logging in...");
        try
        {
            await ApiClient.LoginAsync(email, pass);
            // The login call can succeed while the subscription is inactive, so this is checked
            // before anything is remembered.
            if (!Session.Active)
            {
                ShowError($"Your subscription is not active ({Session.DaysLeft} days left). Open your account page to subscribe or renew.");
                SetBusy(false);
                return;
            }
            // The server's email is preferred, falling back to the typed one if Session.Email is
            // null.
            if (RememberCheck.IsChecked == true) RememberStore.Save(Session.Email ?? email, Session.Token);
            else RememberStore.Clear();
            DialogResult = true;
        }
        catch (ApiException ex) when (ex.UpdateRequired)
        {
            ShowError("A new version is available. Download it from the website.");
            UpdatePrompt.ShowAndExit();
        }
        catch (ApiException ex) { ShowError(ex.Message); SetBusy(false); }
        catch (Exception) { ShowError("Can't reach the server. Check your internet connection and try again."); SetBusy(false); }
    }

    private void ForgotLink_Click(object sender, MouseButtonEventArgs e)
    {
        string url = "https://macro-portal.example/forgot.html";
        string em = EmailBox.Text.Trim();
        // The typed email is escaped so characters like + or & survive in the query string.
        if (em.Length > 0) url += "?email=" + Uri.EscapeDataString(em);
        // If no browser can be launched, the click does nothing.
        try { Process.Start(new ProcessStartInfo(url) { UseShellExecute = true }); } catch { }
    }

    private void SignupLink_Click(object sender, MouseButtonEventArgs e)
    { try { Process.Start(new ProcessStartInfo("https://macro-portal.example/signup.html") { UseShellExecute = true }); } catch { } }

    /// <summary>
    /// DragMove is only valid while the left button is held, so any exception it raises is
    /// swallowed.
    /// </summary>
    private void TopBar_Drag(object sender, MouseButtonEventArgs e) { if (e.ButtonState == MouseButtonState.Pressed) try { DragMove(); } catch { } }
    private void Close_Click(object sender, RoutedEventArgs e) => Close();

    private void ShowError(string msg) { MsgText.Text = msg; MsgText.Visibility = Visibility.Visible; }
    private void SetBusy(bool busy, string? label = null)
    {
        LoginBtn.IsEnabled = !busy;
        LoginBtn.Content = busy ? (label ?? "Please wait...") : "Log in";
        EmailBox.IsEnabled = !busy; PassBox.IsEnabled = !busy; RememberCheck.IsEnabled = !busy;
        // Starting a new attempt hides any earlier error message.
        if (busy) MsgText.Visibility = Visibility.Collapsed;
    }
}
