// Stand-in for the Gartevik app's REST backend (not available here): sign-in, sessions, codes, profile, memberships, licence and devices.
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace GartevikApi
{
    internal static partial class Endpoints
    {
        private static void MapAccounts(WebApplication app, RouteGroupBuilder open, RouteGroupBuilder auth)
        {
            #region Sign-in stand-in (/token), sessions and sign-up

            // IdentityService posts the password grant: username "consumer/<identifier>" and the
            // encrypted PIN. No identifier gives the anonymous token the pre-login calls need.
            app.MapPost("/token", async (HttpContext c, State s) =>
            {
                if (!c.Request.HasFormContentType) { return OAuthError(400, "invalid_request"); }
                var form = await c.Request.ReadFormAsync();
                Token token;
                if (form["grant_type"] == "refresh_token")
                {
                    var old = s.Tokens.FirstOrDefault(t => t.RefreshToken == form["refresh_token"]);
                    if (old == null) { return OAuthError(400, "invalid_grant"); }
                    s.Tokens.Remove(old);
                    token = s.Issue(old.ConsumerID);
                }
                else if (form["grant_type"] == "password")
                {
                    string user = form["username"].ToString();
                    string identifier = user.Substring(user.IndexOf('/') + 1).Trim();
                    if (identifier.Length == 0)
                    {
                        token = s.Issue(0);
                    }
                    else
                    {
                        var (status, consumer) = s.SignIn(identifier, form["password"]);
                        if (status != 200) { return OAuthError(status, "invalid_grant"); }
                        token = s.Issue(consumer.Id());
                    }
                }
                else
                {
                    return OAuthError(400, "unsupported_grant_type");
                }

                // Both spellings, since the app's token model may read either.
                int seconds = (int)Math.Round((token.ExpiresAt - DateTimeOffset.Now).TotalSeconds);
                return Ok(Json.Obj().Set("access_token", token.AccessToken).Set("accessToken", token.AccessToken)
                    .Set("refresh_token", token.RefreshToken).Set("refreshToken", token.RefreshToken)
                    .Set("expires_in", seconds).Set("expiresIn", seconds).Set("token_type", "bearer"));
            });

            // The session is opened by the identifier and PIN in the body, whatever token came with it.
            auth.MapPost("/ConsumerSession", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var (status, consumer) = s.SignIn(b.Str("Identifier"), b.Str("Password"));
                if (status != 200)
                {
                    return Fail(status, status == 401 ? "Wrong PIN." : status == 403 ? "This account is deactivated." : status == 404 ? "No account has this identifier." : "This registration is being reviewed.");
                }
                var session = s.Insert("ConsumerSession", Json.Obj().Set("ConsumerSessionGUID", b.Guid("ConsumerSessionGUID") ?? Guid.NewGuid())
                    .Set("ConsumerID", consumer.Id()).Set("Client", b.Str("Client")).Set("SystemApplicationID", b.Int("SystemApplicationID"))
                    .Set("SystemLoginTypeID", b.Int("SystemLoginTypeID")).Set("StatusID", Codes.StatusActive).Set("LoginDate", DateTimeOffset.Now), consumer.Id());
                return Ok(session.Copy().Set("Identifier", consumer.Str("Identifier")).Set("Consumer", s.Out("Consumer", consumer, consumer.Id())));
            });

            auth.MapPut("/ConsumerSession", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var session = s.Table("ConsumerSession").FirstOrDefault(x => x.Guid("ConsumerSessionGUID") == b.Guid("ConsumerSessionGUID"));
                if (session == null) { return Fail(404, "No such session."); }
                session.Set("StatusID", b.Int("StatusID") ?? Codes.StatusCompleted).Set("LogoutDate", DateTimeOffset.Now);
                return Ok(session.Copy());
            });

            auth.MapPost("/ConsumerSession/SignUp", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                string email = b.Str("Email")?.Trim(), mobile = b.Str("Mobile")?.Trim(), name = b.Str("Name")?.Trim();
                var consumers = s.Table("Consumer").Where(x => !x.Is("IsDeleted")).ToList();
                bool emailTaken = consumers.Any(x => Same(x.Str("Email"), email) || Same(x.Str("Identifier"), email));
                bool mobileTaken = consumers.Any(x => Same(x.Str("Mobile"), mobile));
                var result = Json.Obj().Set("IsValid", false).Set("IsEmailDuplicate", emailTaken).Set("IsMobileDuplicate", mobileTaken);
                string pin = Crypto.DecryptPin(b.Str("PasswordEnc"));
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(name) || pin == null) { return Ok(result.Set("ErrorMessage", "Name, e-mail and PIN are required.")); }
                if (emailTaken || mobileTaken) { return Ok(result); }

                var consumer = s.Insert("Consumer", Json.Obj().Set("Identifier", email).Set("Name", name).Set("Email", email).Set("Mobile", mobile));
                s.SetPin(consumer.Id(), pin);
                return Ok(result.Set("IsValid", true).Set("ConsumerID", consumer.Id()).Set("ConsumerGUID", consumer.Guid("GUID")));
            });

            #endregion

            #region One-time codes and PIN recovery

            auth.MapPost("/OTP/generate/v2", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                string email = b.Str("Email")?.Trim();
                if (string.IsNullOrEmpty(email)) { return Ok(Json.Obj().Set("IsSuccessful", false).Set("ErrorMessage", "An e-mail is required.")); }
                return Ok(OtpResult(s, s.IssueOtp(email, b.Is("ValidateConsumerEmail"))));
            });

            auth.MapPost("/OTP/validate/v2", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var otp = s.Otps.FirstOrDefault(o => o.GUID == b.Guid("GUID"));
                var result = Json.Obj().Set("IsSuccessful", false).Set("IsExpired", false);
                if (otp == null) { return Ok(result.Set("ErrorMessage", "No code was sent for this request.")); }
                if (otp.ExpiresAt < DateTimeOffset.Now) { return Ok(result.Set("IsExpired", true)); }
                if (Crypto.Decrypt(b.Str("OTP_Encrypted"), Crypto.OtpKey) != otp.Code) { return Ok(result); }
                otp.IsValidated = true;
                return Ok(OtpResult(s, otp));
            });

            auth.MapPost("/PasswordRecovery/member", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var consumer = s.FindConsumer(b.Str("Email") ?? b.Str("Identifier"));
                if (consumer == null) { return Ok(Json.Obj().Set("IsSuccessful", false).Set("IsValid", false).Set("ErrorMessage", "No account has this identifier.")); }
                var otp = s.IssueOtp(consumer.Str("Email"), true);
                return Ok(Json.Obj().Set("IsSuccessful", true).Set("IsValid", true).Set("OTP_GUID", otp.GUID).Set("Email", otp.Email));
            });

            // Recovery mode comes without a token: a validated code for the account's e-mail stands in for the current PIN.
            open.MapPost("/Consumer/ChangePassword", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var consumer = s.ByGuid("Consumer", b.Guid("ConsumerGUID"));
                var result = Json.Obj().Set("IsSuccessful", false);
                if (b.Is("IsRecoveryMode"))
                {
                    var otp = s.Otps.FirstOrDefault(o => o.GUID == b.Guid("OTP_GUID") && o.IsValidated);
                    if (otp == null) { return Fail(403, "The code for this change was not validated."); }
                    if (otp.ExpiresAt < DateTimeOffset.Now) { return Fail(408, "The code has expired."); }
                    consumer ??= s.FindConsumer(otp.Email);
                    if (consumer == null || !Same(consumer.Str("Email"), otp.Email)) { return Fail(404, "No account has this e-mail."); }
                    s.Otps.Remove(otp);
                }
                else
                {
                    var token = s.Bearer(c.Request.Headers.Authorization);
                    if (token == null) { return Fail(401, "A valid bearer token is required."); }
                    consumer ??= s.Consumer(token.ConsumerID);
                    if (consumer == null || consumer.Id() != token.ConsumerID) { return Fail(403, "Only the account's owner may change its PIN."); }
                    if (!Crypto.PinMatches(b.Str("CurrentPasswordEnc"), s.Pin(consumer.Id())))
                    {
                        return Ok(result.Set("IsCurrentPasswordInvalid", true).Set("ErrorMessage", "The current PIN is wrong."));
                    }
                }
                string pin = Crypto.DecryptPin(b.Str("NewPasswordEnc"));
                if (string.IsNullOrEmpty(pin)) { return Ok(result.Set("ErrorMessage", "A new PIN is required.")); }
                s.SetPin(consumer.Id(), pin);
                return Ok(result.Set("IsSuccessful", true));
            });

            #endregion

            #region Profile and account deletion

            auth.MapGet("/Consumer/{guid:guid}", (Guid guid, HttpContext c, State s) => Ok(Found(s.ByGuid("Consumer", guid)).Select(x => s.Out("Consumer", x, Me(c)))));

            auth.MapPut("/Consumer", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var consumer = s.ByGuid("Consumer", b.Guid("GUID")) ?? s.Consumer(b.Int("ID") ?? 0);
                if (consumer == null) { return Fail(404, "No such account."); }
                if (consumer.Id() != Me(c)) { return Fail(403, "Only the account's owner may change it."); }
                string email = b.Str("Email")?.Trim() ?? consumer.Str("Email"), mobile = b.Str("Mobile")?.Trim() ?? consumer.Str("Mobile");
                var others = s.Table("Consumer").Where(x => x != consumer && !x.Is("IsDeleted")).ToList();
                bool emailTaken = others.Any(x => Same(x.Str("Email"), email)), mobileTaken = others.Any(x => Same(x.Str("Mobile"), mobile));
                var result = Json.Obj().Set("IsEmailDuplicate", emailTaken).Set("IsMobileDuplicate", mobileTaken)
                    .Set("IsSuccess", !emailTaken && !mobileTaken).Set("IsSuccessful", !emailTaken && !mobileTaken);
                if (emailTaken || mobileTaken) { return Ok(result); }

                // The e-mail is the identifier: it moves with it.
                if (Same(consumer.Str("Identifier"), consumer.Str("Email"))) { consumer.Set("Identifier", email); }
                consumer.Set("Name", b.Str("Name") ?? consumer.Str("Name")).Set("Email", email).Set("Mobile", mobile)
                    .Set("Address", b.Str("Address") ?? consumer.Str("Address")).Set("ModifiedBy", Me(c)).Set("ModifiedDate", DateTimeOffset.Now);
                s.ById("ConsumerMember", consumer.Id())?.Set("Name", consumer.Str("Name")).Set("Email", email).Set("Mobile", mobile);
                return Ok(result.Set("Consumer", s.Out("Consumer", consumer, consumer.Id())));
            });

            auth.MapPost("/ConsumerMemberDelete", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var consumer = s.ByGuid("Consumer", b.Guid("ConsumerGUID")) ?? s.Consumer(Me(c));
                var result = Json.Obj().Set("IsValid", false).Set("IsPendingDelete", false);
                if (consumer == null || consumer.Id() != Me(c)) { return Ok(result.Set("InvalidMessage", "Only the account's owner may ask to delete it.")); }
                if (s.Table("ConsumerMemberDelete").Any(r => r.Int("ConsumerID") == consumer.Id() && !r.Is("IsDeleted")))
                {
                    return Ok(result.Set("IsPendingDelete", true).Set("InvalidMessage", "A request to delete this account is already being handled."));
                }
                var row = s.Insert("ConsumerMemberDelete", Json.Obj().Set("ConsumerID", consumer.Id()).Set("ConsumerGUID", consumer.Guid("GUID"))
                    .Set("Comments", b.Str("Comments")).Set("StatusID", Codes.StatusActive), consumer.Id());
                return Ok(result.Set("IsValid", true).Set("Data", row.Copy()));
            });

            #endregion

            #region Licence-key calls: licence server, memberships, member request, device installation

            // The licence server stand-in refuses every licence.
            open.Map("/Licence", () => Fail(403, "The licence server refuses this licence."));
            open.Map("/Licence/{**rest}", () => Fail(403, "The licence server refuses this licence."));

            open.MapGet("/Membership", (HttpContext c, State s) => Ok(Query.Apply(s.Table("Membership").Select(r => r.Copy()), c.Request.Query, false)));
            open.MapGet("/MembershipAgeGroup", (HttpContext c, State s) => Ok(Query.Apply(s.Table("MembershipAgeGroup").Select(r => r.Copy()), c.Request.Query, false)));
            open.MapGet("/MembershipPrice", (HttpContext c, State s) => Ok(Query.Apply(s.Table("MembershipPrice").Select(r => r.Copy()), c.Request.Query, false)));

            open.MapPost("/MemberRequest", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                string email = b.Str("Email")?.Trim(), mobile = b.Str("Mobile")?.Trim(), name = b.Str("Name")?.Trim();
                bool emailTaken = s.Table("Consumer").Any(x => Same(x.Str("Email"), email)) || s.Table("MemberRequest").Any(x => Same(x.Str("Email"), email));
                bool mobileTaken = s.Table("Consumer").Any(x => Same(x.Str("Mobile"), mobile)) || s.Table("MemberRequest").Any(x => Same(x.Str("Mobile"), mobile));
                var result = Json.Obj().Set("IsValid", false).Set("IsEmailDuplicate", emailTaken).Set("IsMobileDuplicate", mobileTaken);
                var membership = s.ById("Membership", b.Int("MembershipID"));
                var group = s.ById("MembershipAgeGroup", b.Int("MembershipAgeGroupID"));
                var price = s.ById("MembershipPrice", b.Int("MembershipPriceID"));
                if (emailTaken || mobileTaken) { return Ok(result.Set("MessageTitle", "Already registered").Set("MessageContent", "This e-mail or mobile number already has an account or a request.")); }
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(name) || membership == null || group?.Int("MembershipID") != membership.Id() || price?.Int("MembershipAgeGroupID") != group.Id())
                {
                    return Ok(result.Set("MessageTitle", "Incomplete request").Set("MessageContent", "Name, e-mail, membership, age group and price are required."));
                }
                s.Insert("MemberRequest", Fresh(b).Set("StatusID", Codes.StatusActive));
                return Ok(result.Set("IsValid", true).Set("MessageTitle", "Request received")
                    .Set("MessageContent", $"Thank you {name}. Your request for {membership.Str("Name")} ({group.Str("Name")}, {price.Dec("Price"):0.00}) will be reviewed; the answer goes to {email}."));
            });

            open.MapPost("/AzureNotification/UpdateInstallation", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                string id = b.Str("InstallationId");
                if (string.IsNullOrEmpty(id)) { return Fail(400, "InstallationId is required."); }
                var row = s.Table("DeviceInstallation").FirstOrDefault(d => d.Str("InstallationId") == id) ?? s.Insert("DeviceInstallation", Json.Obj().Set("InstallationId", id));
                row.Set("Platform", b.Str("Platform")).Set("PushChannel", b.Str("PushChannel")).Set("Tags", b["Tags"]).Set("ModifiedDate", DateTimeOffset.Now);
                return Ok(row.Copy());
            });

            open.MapPost("/AzureNotification/DeleteInstallation", async (HttpContext c, State s) =>
            {
                var b = await Body(c);
                var row = s.Table("DeviceInstallation").FirstOrDefault(d => d.Str("InstallationId") == b.Str("InstallationId"));
                // Deleting an installation that is not stored (never registered, or already deleted) leaves nothing to do.
                if (row == null) { return Ok(b); }
                s.Table("DeviceInstallation").Remove(row);
                return Ok(row);
            });

            #endregion
        }

        private static IResult OAuthError(int status, string error) =>
            Results.Text(Json.Obj().Set("error", error).Text(), "application/json", null, status);

        private static JsonObject OtpResult(State s, Otp otp)
        {
            var consumer = otp.ValidateConsumerEmail ? s.FindConsumer(otp.Email) : null;
            return Json.Obj().Set("IsSuccessful", true).Set("IsExpired", false).Set("Email", otp.Email).Set("OTP_GUID", otp.GUID)
                .Set("ConsumerGUID", otp.IsValidated ? consumer?.Guid("GUID") : null)
                .Set("OTPObject", Json.Obj().Set("GUID", otp.GUID).Set("Email", otp.Email).Set("ExpiryDateTime", otp.ExpiresAt));
        }

    }
}
