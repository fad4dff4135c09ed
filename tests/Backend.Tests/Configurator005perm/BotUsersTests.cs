using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Configurator.Bot;
using Configurator.MainMenu;
using Configurator.SettingsValidator;
using Gardalor;
using Gardalor.Config;
using Gardalor.GUI.Mail;
using Gardalor.MessengerBotIntegration;
using Gardalor.MessengerBotIntegration.DataTransferObject;
using Gardalor.MessengerBotIntegration.Responses;
using Gardalor.MessengerBotIntegrationDTO;
using Xunit;

namespace Backend.Tests.Configurator005perm
{
    /// <summary>
    /// The bot users of the permissions tab: the company account is registered and confirmed at the bot service (its
    /// stand-in), users are added through the users storage that MyBotModule registers, and the e-mails of new users are
    /// checked against them.
    /// </summary>
    public class BotUsersTests
    {
        private static async Task<BotServiceSettings> RegisterAccount(BotServiceStandIn.BotServiceStandIn service, MessengerBotIntegrationClient client)
        {
            var account = new AccountCredential { UserName = "admin@company.example", PasswordHash = MD5Helper.MD5Hash("secret") };
            Assert.Equal(ResultStatus.Ok, (await client.RegisterAccountAsync(account)).GetResultStatus());
            Assert.Equal(ResultStatus.DataConflict, (await client.RegisterAccountAsync(account)).GetResultStatus());
            Assert.Equal(ResultStatus.Ok, (await client.CreateConfirmationCodeAsync(account.UserName, ConfirmationCodeType.Registration)).GetResultStatus());
            var wrong = service.CodeSentTo(account.UserName) == 111111 ? 222222 : 111111;
            Assert.Equal(ResultStatus.ConditionFailed, (await client.ValidateConfirmationCodeAsync(account.UserName, wrong)).GetResultStatus());
            Assert.Equal(ResultStatus.Ok, (await client.ValidateConfirmationCodeAsync(account.UserName, service.CodeSentTo(account.UserName))).GetResultStatus());
            return new BotServiceSettings(account, Guid.NewGuid(), null);
        }

        /// <summary>The users storage of a configurator: the host registers MyBotModule's services, the client reads the bot service's url.</summary>
        private static IBotUsersStorage ConfiguratorStorage(ICommonConfigReader reader, string url)
        {
            var host = new Gardalor.ServiceContainer();
            host.RegisterInstance<ICommonConfigReader>(reader);
            new MyBotModule().RegisterServices(host, null);
            ((MessengerBotIntegrationClient)host.Resolve<IBotServiceProvider>()).BotUrl = url;
            return host.Resolve<IBotUsersStorage>();
        }

        private static BotUser User(string email, Guid group) =>
            new BotUser { Email = email, Name = email.Split('@')[0], GroupToken = group, Token = Guid.NewGuid(), Messengers = new List<MessengerItem>
            {
                new MessengerItem { MessengerType = MessengersChannelType.TelegramBot, State = MessengerState.InviteSent }
            } };

        [Fact]
        public async Task New_users_emails_are_checked_against_the_bot_users_that_the_service_holds()
        {
            using (var service = new BotServiceStandIn.BotServiceStandIn())
            {
                var client = new MessengerBotIntegrationClient { BotUrl = service.Url };
                var config = new CommonConfig { BotServiceSettings = await RegisterAccount(service, client) };
                var reader = new ConfiguratorCommonConfigReader();
                reader.SetCommonConfig(config);
                var group = Guid.NewGuid();

                var storage = ConfiguratorStorage(reader, service.Url);
                Assert.Equal(ResultStatus.Ok, (await storage.RegisterUserAsync(User("ivan@company.example", group))).GetResultStatus());
                Assert.Equal(ResultStatus.DataConflict, (await storage.RegisterUserAsync(User("ivan@company.example", group))).GetResultStatus());
                Assert.Equal(ResultStatus.Ok, (await storage.RegisterUserAsync(User("olga@company.example", group))).GetResultStatus());

                // Another configurator reads the users from the service.
                var otherStorage = ConfiguratorStorage(reader, service.Url);
                var users = await otherStorage.GetBotUsersAsync();
                Assert.Equal(ResultStatus.Ok, users.GetResultStatus());
                Assert.Equal(new[] { "ivan@company.example", "olga@company.example" }, users.Data.Select(u => u.Email).OrderBy(e => e));
                Assert.Equal(MessengerState.InviteSent, users.Data.First().Messengers.Single().State);

                var validator = new BotUsersEmailsValidator(otherStorage, new EmailValidator());
                Assert.Equal(BotUsersEmailsValidatorResult.Valid, validator.ValidateEmail("petr@company.example"));
                Assert.Equal(BotUsersEmailsValidatorResult.EmailAlreadyRegistred, validator.ValidateEmail("olga@company.example"));
                Assert.Equal(BotUsersEmailsValidatorResult.NotCorrectEmail, validator.ValidateEmail("petr company.example"));
                Assert.Equal(BotUsersEmailsValidatorResult.DuplicateEmailsInMultiAddition,
                    validator.ValidateEmails(new[] { "petr@company.example", "anna@company.example", "petr@company.example" }));
                Assert.Equal(BotUsersEmailsValidatorResult.EmailAlreadyRegistred,
                    validator.ValidateEmails(new[] { "petr@company.example", "ivan@company.example" }));

                // A deleted user's e-mail is free again.
                Assert.Equal(ResultStatus.Ok, (await otherStorage.DeleteUserAsync(users.Data.Single(u => u.Email.StartsWith("olga")))).GetResultStatus());
                Assert.Equal(BotUsersEmailsValidatorResult.Valid, validator.ValidateEmail("olga@company.example"));
            }
        }

        [Fact]
        public async Task Requests_of_an_unknown_account_or_to_an_absent_service_fail_with_their_status()
        {
            using (var service = new BotServiceStandIn.BotServiceStandIn())
            {
                var client = new MessengerBotIntegrationClient { BotUrl = service.Url };
                var stranger = new AccountCredential { UserName = "nobody@company.example", PasswordHash = MD5Helper.MD5Hash("x") };
                Assert.Equal(ResultStatus.ServerError, (await client.GetSubscriptionParameters(stranger, Guid.NewGuid())).GetResultStatus());
                Assert.Equal(ResultStatus.BadRequestParameters, (await client.CreateConfirmationCodeAsync(stranger.UserName, ConfirmationCodeType.ChangePassword)).GetResultStatus());
            }

            var closed = new MessengerBotIntegrationClient { BotUrl = "http://127.0.0.1:9/" };
            Assert.Equal(ResultStatus.ConnectionError, (await closed.GetUsersAsync(new AccountCredential(), Guid.Empty)).GetResultStatus());
        }
    }
}
