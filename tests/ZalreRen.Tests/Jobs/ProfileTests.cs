/*
 * Drives the profile tab through a text-command Screen. Each test onboards a fresh customer
 * against the shared backend fixture and starts the app at the profile tab. It then issues
 * commands such as type, tap and answer, waits for rendered text, and checks both the screen and
 * what the customer service stored. ProfileCustomer holds the shared steps: StartAtProfile runs
 * first, OpenEdit waits until the edit page has numbered its fields, Row finds a preference row's
 * command number in a rendered screen, and PhotoShown reads the shown image bytes on the main
 * thread. All tests share the Backend collection fixture, so xUnit runs them one after another,
 * and a new customer per test keeps their data apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using DeviceStandIn;
using Xamarin.Essentials;
using Xunit;
using ZalreRen.DependencyServices;
using ZalreRen.Library.Contracts;
using ZalreRen.Library.Dtos;
using ZalreRen.Library.Utils;
using ZalreRen.Resources;
using Screen = DeviceScreen.Screen;

namespace ZalreRen.Tests.Jobs
{
    /// <summary>
    /// The profile tab (jobs J1-J6), the notifications (I1), about, legal terms and the welcome
    /// replay (L1-L3), for a customer who finished the onboarding.
    /// </summary>
    [Collection("Backend")]
    public class ProfileTests
    {
        /// <summary>
        /// The collection fixture shared by every test in the Backend collection; it also provides
        /// LinkFor, NewActiveAccount and Outbox, used by the email tests.
        /// </summary>
        private readonly Backend _backend;

        /// <summary>
        /// xUnit injects the one fixture instance of the Backend collection.
        /// </summary>
        public ProfileTests(Backend backend)
        {
            _backend = backend;
        }

        [Fact]
        public async Task J1_the_profile_tab_shows_the_customer_the_default_photo_and_the_menu()
        {
            // Each test onboards its own customer, so data stored by one test never reaches
            // another's assertions.
            var customer = await Customers.Onboard(_backend);
            // Waiting for the default photo, not just the page, ensures the profile has loaded the
            // customer's data before anything is checked.
            var shown = (await ProfileCustomer.StartAtProfile(customer)).WaitFor("image default_profile");

            Assert.Contains("label: Ana Ruiz", shown);
            Assert.Contains("label: " + customer.Email, shown);
            Assert.Contains("image default_profile", shown);
            // Every menu entry must render as a tappable item, and rendered tap items carry their
            // text in quotes.
            foreach (var entry in new[] { Literals.CustomizeProfile, Literals.PrefAndLikes, Literals.Notifications, Literals.LegalAdvice, Literals.About, Literals.WelcomeSlides, Literals.ExitSession })
                Assert.Contains("tap \"" + entry + "\"", shown);
        }

        [Fact]
        public async Task J2_saving_the_edited_data_stores_it_and_the_profile_shows_it()
        {
            var customer = await Customers.Onboard(_backend);
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));

            // The numbers are the command numbers of the edit page's fields as rendered after
            // OpenEdit; they shift if the page gains or loses fields.
            screen.Execute("type 2 Ana María");
            screen.Execute("type 5 910000000");
            screen.Execute("type 7 12345678Z");
            // Field 8 opens a prompt that the next answer fills with a date.
            screen.Execute("tap 8");
            screen.Execute("answer 1990-05-01");
            screen.Execute("pick 9 Mujer");
            screen.Execute("type 10 Calle Mayor 1");
            screen.Execute("tap Guardar");
            // The save shows a confirming alert that must be answered before the profile page
            // returns.
            Assert.Contains("? alert \"Perfil actualizado\"", screen.WaitFor("Perfil actualizado"));
            screen.Execute("answer Aceptar");

            // The profile header joins name and surnames, so the edited first name shows with the
            // unchanged surname.
            Assert.Contains("label: Ana María Ruiz", screen.WaitFor("(ProfilePage)"));
            var stored = await Backend.Get<ICustomerService>().GetCustomerByIdAsync(customer.Id);
            // Picking "Mujer" is stored as "M", and the address is stored in a nested object.
            Assert.Equal(("Ana María", "910000000", "12345678Z", "M", "Calle Mayor 1"), (stored.Name, stored.FixedPhone, stored.DocumentId, stored.Gender, stored.Address.TheAddress));
            // BirthDate is stored as Unix time; only the date part is compared, so a time of day
            // left by the conversion cannot fail the check.
            Assert.Equal(new DateTime(1990, 5, 1), stored.BirthDate.FromUnixTime().Date);
        }

        /// <summary>
        /// Each row types one invalid value into one numbered field and expects that field's
        /// validation message in the alert.
        /// </summary>
        [Theory]
        [InlineData(2, "A", Literals.NameValidationTwoChars)]
        [InlineData(3, "R", Literals.SurNameValidationTwoChars)]
        [InlineData(6, "600", Literals.PhoneValidation)]
        [InlineData(5, "91", Literals.PhoneLengthValidation)]
        [InlineData(7, "1234", Literals.DocumentFormatNotValid)]
        [InlineData(4, "ana@", Literals.InvalidEmail)]
        public async Task J2_a_wrong_field_is_named_and_nothing_is_saved(int field, string text, string fault)
        {
            var customer = await Customers.Onboard(_backend);
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));

            screen.Execute("type " + field + " " + text);
            screen.Execute("tap Guardar");

            // The alert carries the general title followed, after a colon, by the message of the
            // failing field.
            Assert.Contains("? alert \"" + Literals.SomeDataInvalid + "\": " + fault, screen.WaitFor(Literals.SomeDataInvalid));
            // Answering the alert keeps the edit page open instead of leaving it.
            Assert.Contains("(CustomerEditPage)", screen.Execute("answer Aceptar"));
            var stored = await Backend.Get<ICustomerService>().GetCustomerByIdAsync(customer.Id);
            // The stored values are still those Onboard created, so the rejected save sent nothing
            // to the backend.
            Assert.Equal(("Ana", "Ruiz", "600111222", customer.Email), (stored.Name, stored.Surnames, stored.MobilePhone, stored.Email));
        }

        /// <summary>
        /// Discarding keeps the onboarding name, while saving stores the typed name and shows the
        /// update alert.
        /// </summary>
        [Theory]
        [InlineData(Literals.DiscardChanges, "(ProfilePage)", "Ana")]
        [InlineData(Literals.SaveChanges, "Perfil actualizado", "Eva")]
        public async Task J2_leaving_the_edit_page_discards_saves_or_stays(string answer, string shows, string storedName)
        {
            var customer = await Customers.Onboard(_backend);
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));

            screen.Execute("type 2 Eva");
            // With an unsaved change, the back arrow opens a sheet asking what to do instead of
            // leaving.
            screen.Execute("tap ic_onboarding_arrow_left_black");
            Assert.Contains("? sheet \"" + Literals.WhatDoYouWantToDo + "\"", screen.WaitFor(Literals.WhatDoYouWantToDo));
            screen.Execute("answer " + answer);

            Assert.Contains(shows, screen.WaitFor(shows));
            Assert.Equal(storedName, (await Backend.Get<ICustomerService>().GetCustomerByIdAsync(customer.Id)).Name);
            // After a discard the profile must still show the original name, so the edit did not
            // leak into the shown data.
            if (answer == Literals.DiscardChanges)
                Assert.Contains("label: Ana Ruiz", screen.Render());
        }

        [Theory]
        [InlineData("Escoger de la galería")]
        [InlineData("Hacer una foto")]
        public async Task J3_a_photo_from_the_gallery_or_the_camera_shows_on_the_edit_page_is_uploaded_and_shown_on_the_profile(string source)
        {
            var customer = await Customers.Onboard(_backend);
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));
            // Granting both permissions lets either source row proceed.
            Phone.Permissions["Storage"] = true;
            Phone.Permissions["Camera"] = true;
            var picture = Customers.Picture();

            screen.Execute("photo " + picture);
            screen.Execute("tap default_profile");
            screen.Execute("answer " + source);
            screen.Execute("answer ok");
            // The edit page already shows the picked bytes from a stream source before anything is
            // saved.
            Assert.Equal(File.ReadAllBytes(picture), await ProfileCustomer.PhotoShown(screen));
            screen.Execute("tap Guardar");
            screen.WaitFor("Perfil actualizado");
            screen.Execute("answer Aceptar");

            var stored = await Backend.Get<ICustomerService>().GetCustomerByIdAsync(customer.Id);
            Assert.NotNull(stored.PhotoSrc);
            // The profile loads the photo from the backend media route, built from the stored
            // PhotoSrc on the local port.
            var url = "http://127.0.0.1:" + Backend.Port + "/api/media/app/" + stored.PhotoSrc;
            Assert.Contains("image " + url, screen.WaitFor("(ProfilePage)"));
            // Downloading that URL proves the upload stored the same bytes, not just a reference.
            using (var http = new HttpClient())
                Assert.Equal(File.ReadAllBytes(picture), await http.GetByteArrayAsync(url));
        }

        [Theory]
        [InlineData("Hacer una foto", "Camera", "Permisos de la Camera denegados.")]
        [InlineData("Escoger de la galería", "Storage", "Permisos de Biblioteca denegados.")]
        public async Task J3_a_refused_permission_offers_the_settings_and_keeps_the_photo(string source, string permission, string title)
        {
            var customer = await Customers.Onboard(_backend);
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));
            // Only the permission the chosen source needs is refused.
            Phone.Permissions[permission] = false;

            screen.Execute("photo " + Customers.Picture());
            screen.Execute("tap default_profile");
            screen.Execute("answer " + source);

            Assert.Contains("? alert \"" + title + "\"", screen.WaitFor(title));
            // Answering No declines the settings offer, and the default photo is still shown as
            // tappable, so the photo did not change.
            Assert.Contains("tap \"default_profile\"", screen.Execute("answer No"));
        }

        [Fact]
        public async Task J3_the_photo_menu_left_with_back_keeps_the_edit_page()
        {
            var customer = await Customers.Onboard(_backend);
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));

            screen.Execute("tap default_profile");
            screen.WaitFor("? sheet \"¿Qué deseas hacer?\"");
            // Back must close the sheet without an error report and leave the edit page in place.
            var shown = screen.Execute("back");

            Assert.DoesNotContain("! error", shown);
            Assert.Contains("(CustomerEditPage)", shown);
        }

        [Fact]
        public async Task J4_a_new_email_sends_a_confirmation_mail_whose_link_changes_it()
        {
            var customer = await Customers.Onboard(_backend);
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));
            // A random suffix keeps the new address unused across runs against the same backend.
            var email = "nuevo" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

            screen.Execute("type 4 " + email);
            screen.Execute("tap Guardar");
            // A new email first asks for confirmation before any mail is sent.
            Assert.Contains(Literals.EmailChangeRequestAlertConfirmationMessage, screen.WaitFor(Literals.ChangeRequestTitle));
            screen.Execute("answer Sí");
            Assert.Contains(Literals.EmailChangeConfirmationEmailSoon, screen.WaitFor(Literals.EmailChangeConfirmationEmailSoon));
            screen.Execute("answer Aceptar");
            screen.WaitFor("Perfil actualizado");

            using (var http = new HttpClient())
                (await http.GetAsync(_backend.LinkFor(email))).EnsureSuccessStatusCode();
            // The stored email is checked only after the link was followed, since following it is
            // what changes it.
            Assert.Equal(email, (await Backend.Get<ICustomerService>().GetCustomerByIdAsync(customer.Id)).Email);
        }

        [Theory]
        [InlineData(true, "Sí")]
        [InlineData(false, "No")]
        public async Task J4_an_email_in_use_or_a_refused_change_sends_no_mail(bool inUse, string answer)
        {
            var customer = await Customers.Onboard(_backend);
            // The in-use case takes the address of another account just activated, and the other
            // case takes a random unused address.
            var email = inUse ? await _backend.NewActiveAccount() : "libre" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));

            screen.Execute("type 4 " + email);
            screen.Execute("tap Guardar");
            screen.WaitFor(Literals.ChangeRequestTitle);
            screen.Execute("answer " + answer);

            // An address in use is refused after confirming, while a refused change still saves
            // the rest of the form and shows the update alert.
            if (inUse)
                Assert.Contains(Literals.EmailBeingUsed, screen.WaitFor(Literals.EmailBeingUsed));
            else
                Assert.Contains("Perfil actualizado", screen.WaitFor("Perfil actualizado"));
            // The outbox is one text file in which messages are split by "=== " and name their
            // recipient on a "Para: " line; no message to the new address may ask to confirm it.
            Assert.DoesNotContain("Confirma tu nuevo email", File.ReadAllText(_backend.Outbox).Split("=== ").Where(m => m.Contains("Para: " + email)));
            // In both cases the stored email remains the onboarding one.
            Assert.Equal(customer.Email, (await Backend.Get<ICustomerService>().GetCustomerByIdAsync(customer.Id)).Email);
        }

        [Fact]
        public async Task J5_the_questionnaire_asks_for_an_option_and_saves_all_answers_and_the_family()
        {
            var customer = await Customers.Onboard(_backend);
            var screen = await ProfileCustomer.StartAtProfile(customer);

            // Opens the questionnaire at its first poll page.
            screen.Execute("tap " + Literals.PrefAndLikes);
            screen.WaitFor("(WaitingPollPage)");
            // Next with no option selected is refused with a validation alert.
            screen.Execute("tap Siguiente");
            Assert.Contains(Literals.SelectOneOptionValidation, screen.WaitFor(Literals.SelectOneOptionValidation));
            screen.Execute("answer Aceptar");
            // Several options can be picked on this page, and each is stored as its own preference
            // of the same type.
            screen.Execute("tap Tomar un café");
            screen.Execute("tap Leer la prensa");
            screen.Execute("tap Siguiente");
            screen.WaitFor("(ChannelPollPage)");
            screen.Execute("tap Chat");
            screen.Execute("tap Siguiente");
            screen.WaitFor("(FavoriteDrinkPollPage)");
            screen.Execute("tap Agua");
            screen.Execute("tap Siguiente");
            screen.WaitFor("(FamilyPollPage)");
            // The family counters are tapped by command number; the assertion at the end pins what
            // these three taps must store.
            screen.Execute("tap 8");
            screen.Execute("tap 12");
            screen.Execute("tap 15");
            screen.Execute("tap Guardar");
            screen.WaitFor("Perfil actualizado");
            screen.Execute("answer Aceptar");

            Assert.Contains("(ProfilePage)", screen.WaitFor("(ProfilePage)"));
            var preferences = await Backend.Get<ICustomerService>().GetCustomerProfileByIdAsync(customer.Id);
            // Preferences are compared as sorted type=value strings, so the order the service
            // returns them in does not matter.
            Assert.Equal(new[] { "favoriteDrink=water", "preferedChannel=chat", "waitingTime=coffee", "waitingTime=press" },
                preferences.Select(x => x.Type + "=" + x.Value).OrderBy(x => x));
            var stored = await Backend.Get<ICustomerService>().GetCustomerByIdAsync(customer.Id);
            // The family counts are stored on the customer record, not as preferences.
            Assert.Equal((1, 1, 0), (stored.NumberOfAdultChildren, stored.NumberOfChildren, stored.NumberOfBabies));
        }

        [Fact]
        public async Task J6_one_preference_and_the_family_are_changed_from_the_edit_page()
        {
            var customer = await Customers.Onboard(_backend);
            // Preferences are seeded straight through the service, so the edit page opens with
            // stored values to change.
            await Backend.Get<ICustomerService>().PostCustomerProfileAsync(new[] { new CustomerPreference { Type = "waitingTime", Value = "wifi" }, new CustomerPreference { Type = "preferedChannel", Value = "phone" } }.ToList());
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));
            // The seeded phone channel shows as its label on the edit page.
            Assert.Contains("label: Teléfono", screen.Render());

            // Rows are found by their title, because their command numbers depend on the rendered
            // page.
            screen.Execute("tap " + ProfileCustomer.Row(screen.Render(), "Canal preferente"));
            screen.WaitFor("(ChannelPollPage)");
            screen.Execute("tap Teléfono");
            screen.Execute("tap Email");
            // Accept on the poll page stores the choice at once; the checks below read the backend
            // without any Save on the edit page.
            screen.Execute("tap Aceptar");
            Assert.Contains("label: Email", screen.WaitFor("(CustomerEditPage)"));
            screen.Execute("tap " + ProfileCustomer.Row(screen.Render(), "Familia"));
            screen.WaitFor("(FamilyPollPage)");
            screen.Execute("tap 8");
            screen.Execute("tap Aceptar");
            screen.WaitFor("(CustomerEditPage)");

            var preferences = await Backend.Get<ICustomerService>().GetCustomerProfileByIdAsync(customer.Id);
            // The stored channel is only email, and the untouched waiting-time preference survives
            // the change.
            Assert.Equal(new[] { "preferedChannel=email", "waitingTime=wifi" }, preferences.Select(x => x.Type + "=" + x.Value).OrderBy(x => x));
            Assert.Equal(1, (await Backend.Get<ICustomerService>().GetCustomerByIdAsync(customer.Id)).NumberOfAdultChildren);
        }

        [Fact]
        public async Task J6_a_poll_left_with_the_arrow_keeps_its_stored_options()
        {
            var customer = await Customers.Onboard(_backend);
            await Backend.Get<ICustomerService>().PostCustomerProfileAsync(new[] { new CustomerPreference { Type = "preferedChannel", Value = "phone" } }.ToList());
            var screen = ProfileCustomer.OpenEdit(await ProfileCustomer.StartAtProfile(customer));

            screen.Execute("tap " + ProfileCustomer.Row(screen.Render(), "Canal preferente"));
            screen.WaitFor("(ChannelPollPage)");
            // Chat is picked but then left with the arrow, which must not store it.
            screen.Execute("tap Chat");
            screen.Execute("tap ic_onboarding_arrow_left_black");
            screen.WaitFor("(CustomerEditPage)");
            screen.Execute("tap " + ProfileCustomer.Row(screen.Render(), "Bebida Favorita"));
            screen.WaitFor("(FavoriteDrinkPollPage)");
            screen.Execute("tap Agua");
            screen.Execute("tap Aceptar");

            var shown = screen.WaitFor("label: Agua");
            // Appending a newline makes the match end at the end of the label line, so only a
            // label that is exactly the phone channel passes.
            Assert.Contains("label: Teléfono\n", shown + "\n");
            var preferences = await Backend.Get<ICustomerService>().GetCustomerProfileByIdAsync(customer.Id);
            // Only the drink is added, and the channel is still the seeded phone.
            Assert.Equal(new[] { "favoriteDrink=water", "preferedChannel=phone" }, preferences.Select(x => x.Type + "=" + x.Value).OrderBy(x => x));
        }

        [Fact]
        public async Task I1_the_notifications_page_lists_the_customers_notifications_newest_first()
        {
            var screen = await ProfileCustomer.StartAtProfile(await Customers.Onboard(_backend));

            screen.Execute("tap " + Literals.Notifications);
            // Waits for the activation notice, the older of the two notifications.
            var shown = screen.WaitFor("Cuenta activada");

            // The welcome item must be followed on the next line by the activation item, whose
            // line starts with its bracketed command number; dates and times are matched by
            // pattern only.
            Assert.Matches(@"item: [\d/]+ [\d:]+ \| Bienvenido a Valvivia \| [^\n]*\n\s*\[\d+\] item: [\d/]+ [\d:]+ \| Cuenta activada \|", shown);
            Assert.DoesNotContain(Literals.NoNotifications, shown);
        }

        [Fact]
        public async Task L1_about_shows_the_heads_version_and_goes_back()
        {
            var screen = await ProfileCustomer.StartAtProfile(await Customers.Onboard(_backend));

            screen.Execute("tap " + Literals.About);
            // The version and build are read from the same device-info service the app uses, so
            // the test does not fix their values.
            var device = Backend.Get<IDeviceInfo>();
            var shown = screen.WaitFor("(AboutPage)");
            Assert.Contains("label: Versión de la aplicación : " + device.GetVersionNumber(), shown);
            Assert.Contains("label: Compilación : " + device.GetBuildNumber(), shown);

            // The arrow returns to the profile in the same command.
            Assert.Contains("(ProfilePage)", screen.Execute("tap ic_onboarding_arrow_left_black"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task L2_the_legal_terms_accepted_go_back_rejected_sign_out(bool accept)
        {
            var customer = await Customers.Onboard(_backend);
            var screen = await ProfileCustomer.StartAtProfile(customer);

            screen.Execute("tap " + Literals.LegalAdvice);
            screen.WaitFor("(LegalWarningPage)");
            screen.Execute("scroll");
            screen.Execute("scroll");
            screen.Execute("tap " + (accept ? "Aceptar" : "Rechazar"));
            // Rejecting shows a terms alert that must be answered before the sign-out completes.
            if (!accept)
            {
                screen.WaitFor("Términos y condiciones");
                screen.Execute("answer Aceptar");
            }

            Assert.Contains(accept ? "(ProfilePage)" : "(LoginPage)", screen.WaitFor(accept ? "(ProfilePage)" : "(LoginPage)"));
            // Accepting keeps the stored user name; rejecting signs out and leaves none, so
            // GetAsync returns null.
            Assert.Equal(accept ? customer.Email : null, await SecureStorage.GetAsync("UserName"));
            // The Rgpd flag on the customer records whether the terms were accepted.
            Assert.Equal(accept, (await Backend.Get<ICustomerService>().GetCustomerByIdAsync(customer.Id)).Rgpd);
        }

        [Fact]
        public async Task L3_the_welcome_slides_replay_and_skipping_goes_back_to_the_profile()
        {
            var screen = await ProfileCustomer.StartAtProfile(await Customers.Onboard(_backend));

            screen.Execute("tap " + Literals.WelcomeSlides);
            // The replay starts at the first of three slides.
            Assert.Contains("carousel: position 0 of 3", screen.WaitFor("(WelcomePage)"));
            // The close icon skips the remaining slides.
            screen.Execute("tap ic_delete_onboarding");

            Assert.Contains("label: Ana Ruiz", screen.WaitFor("(ProfilePage)"));
            // The seen flag is still set after the replay.
            Assert.True(Preferences.Get("OnBoardSeen", false));
        }
    }

    /// <summary>
    /// Steps shared by the profile tests; each takes or returns the same Screen, so the calls can
    /// be chained.
    /// </summary>
    internal static class ProfileCustomer
    {
        /// <summary>Starts the app with the stored credentials and opens the profile tab.</summary>
        public static async Task<Screen> StartAtProfile(Customers.Onboarded customer)
        {
            // Starting at home signs in with the credentials Onboard stored.
            var screen = await Customers.StartAtHome(customer);
            screen.Execute("tab 4");
            // Waiting for the email label makes sure the customer data has loaded before the
            // caller issues commands.
            screen.WaitFor("label: " + customer.Email);
            return screen;
        }

        public static Screen OpenEdit(Screen screen)
        {
            screen.Execute("tap " + Literals.CustomizeProfile);
            // The fields are numbered once the page has appeared and shows the photo.
            screen.WaitFor("[1] tap \"default_profile\"");
            return screen;
        }

        /// <summary>The bytes of the photo the edit page shows, read from its stream as a renderer loads it.</summary>
        public static async Task<byte[]> PhotoShown(Screen screen)
        {
            // The current page is read before switching to the main thread.
            var page = screen.CurrentPage;
            Xamarin.Forms.StreamImageSource photo = null;
            // Forms elements are read on the main thread; Single throws if the page shows no
            // stream image or more than one, which fails the test.
            await Phone.MainThread.Run(() => photo = Descendants(page).OfType<Xamarin.Forms.Image>().Select(i => i.Source).OfType<Xamarin.Forms.StreamImageSource>().Single());
            // The stream is opened the way a renderer would open it, and copying it into memory
            // gives an array to compare with the file.
            using (var stream = await photo.Stream(CancellationToken.None))
            using (var bytes = new MemoryStream())
            {
                stream.CopyTo(bytes);
                return bytes.ToArray();
            }
        }

        /// <summary>
        /// Walks the logical tree depth-first, yielding each child before its own descendants; the
        /// recursion depth follows the depth of the tree.
        /// </summary>
        private static IEnumerable<Xamarin.Forms.Element> Descendants(Xamarin.Forms.Element element)
        {
            foreach (var child in ((Xamarin.Forms.IElementController)element).LogicalChildren)
            {
                yield return child;
                foreach (var inner in Descendants(child))
                    yield return inner;
            }
        }

        /// <summary>The number of the tappable row of a preference on the edit page.</summary>
        public static string Row(string shown, string title)
        {
            // If the title is missing, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException, which fails the test.
            var after = shown.Substring(shown.IndexOf("label: " + title, StringComparison.Ordinal));
            // Takes the first tappable BoxView after the title as its row, so text such as "label:
            // Familia ... [14] tap \"BoxView\"" gives "14"; with no match, Groups[1].Value is
            // empty.
            return Regex.Match(after, "\\[(\\d+)\\] tap \"BoxView\"").Groups[1].Value;
        }
    }
}
