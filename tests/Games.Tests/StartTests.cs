// 01_Start: the splash logs in with the stored credentials.
using System.Linq;
using System.Threading;
using SybeNex;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StoredLoginOpensGamelistWithUserInfoClassesAndKids()
    {
        using (Host host = new Host())
        {
            // A token is fetched directly so the class and student can be created on the server
            // before the splash logs in.
            host.Register("teacher1", "Secret1", 2);
            string token = host.Token("teacher1", "Secret1");
            host.Call("POST", "/api/classes/", token, null, "{\"class_name\":\"Room 4\"}");
            host.Call("POST", "/api/students_register/", token, null, "{\"username\":\"kid1\",\"password\":\"pw\",\"firstname\":\"Kim\",\"lastname\":\"Lee\"}");
            // The splash logs in with these stored credentials, not with anything typed in.
            Globals.SetUserCredentials("teacher1", "Secret1");

            SplashController splash = host.BuildStart();
            // Login starts during these frames, before Play is pressed.
            StandIn.RunFrames(20);
            splash.Play();
            Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
            // Students arrive after the scene switch, so the test waits for them separately. The
            // final checks catch a timeout.
            Host.RunUntil(() => Midelio.Singleton<InformationController>.Instance.children.students.Count > 0);

            InformationController info = Midelio.Singleton<InformationController>.Instance;
            Assert.Equal("teacher", info.access);
            Assert.Equal("teacher1", info.first_name);
            Assert.Equal("teacher", Globals.GetAccess());
            // Login must give the same user id to InformationController, Globals and ValleRa.
            Assert.Equal(info.LoginData.id, Globals.GetUserID());
            Assert.Equal(info.LoginData.id, ValleRa.Instance.GetUID());
            Assert.False(string.IsNullOrEmpty(ValleRa.Instance.GetAccessToken()));
            Assert.Equal("Room 4", info.classes.Single().name);
            Assert.Equal("Kim", info.children.students.Single().firstname);
        }
    }

    [Fact]
    public void WrongStoredPasswordRetriesLowerCaseThenPlayOpensLogin()
    {
        using (Host host = new Host())
        {
            host.Register("pupil", "right", 2);
            // The stored name and password differ from the registered ones, "pupil" and "right",
            // in case and in password.
            Globals.SetUserCredentials("Pupil", "Wrong");

            SplashController splash = host.BuildStart();
            StandIn.RunFrames(20);
            // Exactly two logins go out: first as stored, then with both name and password
            // lowercased. The second still fails because the password is wrong.
            string[] logins = host.Sent("/o/token/").ToArray();
            Assert.Equal(2, logins.Length);
            Assert.Contains("username=Pupil", logins[0]);
            Assert.Contains("username=pupil&password=wrong", logins[1]);

            // With both logins failed, Play goes to 02_Login after a single frame.
            splash.Play();
            StandIn.Frame();
            Assert.Equal("02_Login", Host.Scene);
        }
    }

    [Fact]
    public void ExpiredAccessTokenIsRefreshedAndTheWaitingRequestSentAgain()
    {
        using (Host host = new Host())
        {
            // Access tokens live for 1 second, so the 1.2 s sleeps below are enough to expire
            // them.
            host.Server.TokenLifetimeSeconds = 1;
            host.Register("teacher2", "Secret2", 2);
            Globals.SetUserCredentials("teacher2", "Secret2");
            SplashController splash = host.BuildStart();
            StandIn.Frame();
            splash.Play();
            Assert.True(Host.RunUntil(() => Midelio.Singleton<InformationController>.Instance.classes != null));
            string oldToken = ValleRa.Instance.GetAccessToken();
            // This class is added behind the client's back, so the next fetch must return one
            // class.
            host.Call("POST", "/api/classes/", host.Token("teacher2", "Secret2"), null, "{\"class_name\":\"Late class\"}");

            Thread.Sleep(1200);
            // The request made with the expired token has to trigger a refresh_token grant and be
            // sent again. The last classes request then ends with status 200.
            InformationEvents.RequestClassesAndKids();
            Assert.True(Host.RunUntil(() => Midelio.Singleton<InformationController>.Instance.classes.Count == 1));

            Assert.Contains(host.Sent("/o/token/"), r => r.Contains("grant_type=refresh_token"));
            Assert.NotEqual(oldToken, ValleRa.Instance.GetAccessToken());
            Assert.EndsWith(" 200 ", host.Sent("/api/classes/").Last());

            // The next refresh fails while the server is down; once it is back, the next request goes out.
            host.Server.Stop();
            Thread.Sleep(1200);
            // This refresh fails while the server is down. The checks below show a later request
            // still goes out once the server is back, and sees both classes.
            InformationEvents.RequestClassesAndKids();
            StandIn.RunFrames(10);
            host.Server.Start();
            host.Call("POST", "/api/classes/", host.Token("teacher2", "Secret2"), null, "{\"class_name\":\"Next class\"}");
            InformationEvents.RequestClassesAndKids();
            Assert.True(Host.RunUntil(() => Midelio.Singleton<InformationController>.Instance.classes.Count == 2));
        }
    }

    [Fact]
    public void PlayDuringLoginShowsSpinnerThenOpensGamelist()
    {
        using (Host host = new Host())
        {
            host.Register("teacher3", "Secret3", 2);
            Globals.SetUserCredentials("teacher3", "Secret3");
            SplashController splash = host.BuildStart();
            // Only one frame runs, so login is still in progress when Play is pressed. The spinner
            // shows and the scene stays 01_Start until login finishes.
            StandIn.Frame();

            splash.Play();
            Assert.True(host.Spinner.activeSelf);
            Assert.Equal("01_Start", Host.Scene);
            Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
        }
    }
}
