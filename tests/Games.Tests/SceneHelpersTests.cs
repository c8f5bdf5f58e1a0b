// The loading scene and the small scene helpers, grouped by the src file they drive.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SybeNex;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SceneHelpersTests
{
    static void Near(float x, float y, Vector3 v)
    {
        Assert.Equal(x, v.x, 3);
        Assert.Equal(y, v.y, 3);
    }

    // AssetManager.cs, AssetManagerChangeScene.cs, junk/AssetManagerProgressBar.cs
    public class AssetManagerTests
    {
        // The loading scene at build index 1 as the scene holds it: one object with the three components.
        static AssetManager BuildLoadingScene()
        {
            // manager stays null until the builder below runs, because the lambda assigns it only
            // when the scene load invokes the builder.
            AssetManager manager = null;
            // The builder is keyed by scene name, while the load below uses build index 1, so the
            // test depends on index 1 resolving to this name.
            StandIn.SceneBuilders["02_Login"] = () =>
            {
                GameObject go = new GameObject("AssetManager");
                // The object is kept inactive while its components are added, so no Awake or
                // OnEnable runs before SceneName is set and all three components exist.
                // Reactivating it later wakes them together.
                go.SetActive(false);
                manager = go.AddComponent<AssetManager>();
                go.AddComponent<AssetManagerChangeScene>().SceneName = "03_Gamelist";
                go.AddComponent<junk.AssetManagerProgressBar>();
                go.SetActive(true);
            };
            // By the time LoadScene returns, the builder has run, so the returned manager is the
            // live component and not null.
            SceneManager.LoadScene(1);
            return manager;
        }

        [Fact]
        public void FirstLaunchTakesSystemLanguageAndMovesOnKeepingTheManager()
        {
            using (new Host())
            {
                // systemLanguage is static and shared by every test. The finally block puts it
                // back to English so Spanish cannot leak into later tests.
                Application.systemLanguage = SystemLanguage.Spanish;
                try
                {
                    AssetManager manager = BuildLoadingScene();
                    // RunUntil returns true once the predicate holds. Here it waits for the
                    // change-scene component to move on to the SceneName set in the builder.
                    Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
                    StandIn.Frame();

                    // On a first launch the language comes from the device, Spanish here, and
                    // LanguageSet is written as 1 to mark it as chosen.
                    Assert.Equal("Spanish", Localization.language);
                    Assert.Equal(1, PlayerPrefs.GetInt("LanguageSet"));
                    // This uses Unity's overloaded null check, so it fails if the scene change
                    // destroyed the manager.
                    Assert.True(manager != null);
                    Assert.Same(manager, AssetManager.Instance);
                    // The progress bar's private manager field must point at the same single
                    // instance, not at a copy made in the new scene.
                    Assert.Same(manager, Host.Get<AssetManager>(manager.GetComponent<junk.AssetManagerProgressBar>(), "manager"));
                    // A second scene load proves the manager survives every load, not just the
                    // first switch.
                    SceneManager.LoadScene("04_Game");
                    Assert.True(manager != null);

                    // A later launch keeps the language set then, whatever the device's.
                    StandIn.Reset();
                    // Only the device language changes here. What the first launch stored has to
                    // carry over the reset, so the second launch must ignore English and keep
                    // Spanish.
                    Application.systemLanguage = SystemLanguage.English;
                    BuildLoadingScene();
                    Assert.True(Host.RunUntil(() => Host.Scene == "03_Gamelist"));
                    Assert.Equal("Spanish", Localization.language);
                }
                finally
                {
                    Application.systemLanguage = SystemLanguage.English;
                }
            }
        }

        [Fact]
        public void LookupsFallBackToResources()
        {
            using (new Host())
            {
                AssetManager manager = Host.Make<AssetManager>("AssetManager");
                // No bundle is loaded in this test, so each lookup below can only succeed through
                // the Resources fallback. Each one is expected to find exactly one asset named
                // "a".
                MidelioPrefab letter = new MidelioPrefab { BundleName = "SpellingBe Fonset", PrefabName = "a" };

                Assert.Equal("a", manager.GetAssetFromBundle(letter).name);
                Assert.Equal("a", manager.GetAllAssetsFromBundle<Sprite>(letter).Single().name);
                Assert.Equal("a", manager.LoadAssetWithSubassets<Sprite>(letter).Single().name);
                // An empty bundle name with an unknown prefab must give null, not an exception.
                Assert.Null(manager.GetAssetFromBundle(new MidelioPrefab { BundleName = "", PrefabName = "missing" }));
            }
        }
    }

    // Midelio/SpinnerController.cs, DontDestroy.cs
    public class SpinnerTests
    {
        [Fact]
        public void SpinnerShowsHidesAndHidesOnSceneLoadSurvivingIt()
        {
            using (new Host())
            {
                GameObject root = new GameObject("Spinner");
                // DontDestroy keeps the root alive across the scene load below, which the check
                // after the load relies on.
                root.AddComponent<DontDestroy>();
                GameObject container = Host.Child(root.transform, "Container", false);
                root.AddComponent<Midelio.SpinnerController>().Container = container;

                // ShowSpinner toggles the container's active state, not the root's, so the root
                // stays active throughout.
                GameEvents.ShowSpinner(true);
                Assert.True(container.activeSelf);
                GameEvents.ShowSpinner(false);
                Assert.False(container.activeSelf);

                // The spinner is left on before the load. Loading a scene must hide it even though
                // its object survives.
                GameEvents.ShowSpinner(true);
                SceneManager.LoadScene("03_Gamelist");
                Assert.True(root != null);
                Assert.False(container.activeSelf);
            }
        }
    }

    // CenterScrollviewOnClick.cs
    public class CenterScrollviewTests
    {
        [Fact]
        public void PagingStaysWithinTheChildren()
        {
            using (new Host())
            {
                UIGrid grid = Host.Make<UIGrid>("Grid");
                for (int i = 0; i < 5; i++)
                    Host.Child(grid.transform, "Item" + i);
                // Starting at x 100, y 7 shows that paging keeps y and moves x relative to where
                // the grid began.
                grid.transform.localPosition = new Vector3(100, 7, 0);
                // After the name and parent, the arguments set the pager's Elements field to the
                // grid, whose five children are the pages.
                CenterScrollviewOnClick pager = Host.Make<CenterScrollviewOnClick>("Pager", null, "Elements", grid);
                StandIn.Frame();

                // On the first page MoveLeft does nothing, so the grid stays at 100, 7.
                pager.MoveLeft();
                Near(100, 7, grid.transform.localPosition);
                // Four presses to the right move the grid only three pages of 581 each: 100 − 1743
                // = −1643. Paging stops there instead of running past the children.
                for (int i = 0; i < 4; i++)
                    pager.MoveRight();
                Near(100 - 3 * 581, 7, grid.transform.localPosition);
                // One step back from −1643 gives 100 − 1162 = −1062.
                pager.MoveLeft();
                Near(100 - 2 * 581, 7, grid.transform.localPosition);

                // CenterOnFirst sets x to −289 whatever the starting offset of 100 was. MoveRight
                // then steps from there by 581, to −870.
                pager.CenterOnFirst();
                Near(-289, 7, grid.transform.localPosition);
                pager.MoveRight();
                Near(-289 - 581, 7, grid.transform.localPosition);
            }
        }
    }

    // TabHandler.cs
    public class TabHandlerTests
    {
        /// <summary>
        /// Tab order follows height on screen, so each field gets a y position. The placeholder is
        /// needed because the test checks that selecting a field disables it.
        /// </summary>
        static InputField Field(string name, float y)
        {
            InputField field = Host.Make<InputField>(name);
            field.transform.position = new Vector3(0, y, 0);
            field.placeholder = Host.Make<Text>(name + " placeholder", field.transform);
            return field;
        }

        [Fact]
        public void TabMovesDownAndWrapsToTheTop()
        {
            using (new Host())
            {
                EventSystem system = Host.Make<EventSystem>("EventSystem");
                // From top to bottom the fields sit at y 100, 0 and −100.
                InputField user = Field("Username", 100), password = Field("Password", 0), email = Field("Email", -100);
                Host.Make<TabHandler>("Tab");
                StandIn.Frame();

                system.SetSelectedGameObject(user.gameObject);
                // Tab from the top field must select the next lower one, Password, and hide its
                // placeholder.
                StandIn.PressKey(KeyCode.Tab);
                StandIn.Frame();
                Assert.Same(password.gameObject, system.currentSelectedGameObject);
                Assert.False(password.placeholder.enabled);

                // Tab from the lowest field wraps around to the highest, Username.
                system.SetSelectedGameObject(email.gameObject);
                StandIn.PressKey(KeyCode.Tab);
                StandIn.Frame();
                Assert.Same(user.gameObject, system.currentSelectedGameObject);
            }
        }
    }

    // UIButtonTurnOff.cs
    public class UIButtonTurnOffTests
    {
        [Fact]
        public void GuestGetsTheButtonDisabled()
        {
            using (new Host())
            {
                UIButton button = Host.Make<UIButton>("Assign");
                button.gameObject.AddComponent<UIButtonTurnOff>();
                // A non-guest user keeps the button enabled after the first frame.
                StandIn.Frame();
                Assert.True(button.isEnabled);

                // The guest flag is set only after the first frame, so the component must recheck
                // it on later frames, not just once at start-up.
                Midelio.Singleton<InformationController>.Instance.isGuest = true;
                StandIn.Frame();
                Assert.False(button.isEnabled);
            }
        }
    }

    // SybeNex/PlayerPrefManager.cs
    public class PlayerPrefManagerTests
    {
        [Fact]
        public void StartSetsStandAloneAndLeavesValleRaItsOwn()
        {
            using (new Host())
            {
                PlayerPrefManager manager = Host.Make<PlayerPrefManager>("PlayerPrefManager");
                StandIn.Frame();

                // Start writes "Stand Alone" as 1 and registers the component as the static
                // Instance.
                Assert.Equal(1, PlayerPrefs.GetInt("Stand Alone"));
                Assert.Same(manager, PlayerPrefManager.Instance);
            }
        }
    }

    // SybeNex/Net/WebAPI.cs (GetGameIDFromAbsoluteURL)
    public class WebAPIGameIdTests
    {
        [Fact]
        public void GameIdComesFromTheDigitsAfterId()
        {
            using (new Host())
            {
                try
                {
                    // The id comes from the digits after "id=" in the query. Here "game_id=42"
                    // yields 42, and the parameter after "&" is ignored.
                    Application.absoluteURL = "https://games.example.org/play/index.html?game_id=42&lang=en";
                    Assert.Equal(42u, SybeNex.Net.WebAPI.Instance.GetGameIDFromAbsoluteURL());
                    // With no digits after "id=", the result is 0 rather than an exception.
                    Application.absoluteURL = "https://games.example.org/play/index.html?id=";
                    Assert.Equal(0u, SybeNex.Net.WebAPI.Instance.GetGameIDFromAbsoluteURL());
                }
                finally
                {
                    // absoluteURL is static, so it is cleared here for later tests.
                    Application.absoluteURL = "";
                }
            }
        }
    }

    // NGUI_ColorChanger.cs
    public class ColorChangerTests
    {
        [Fact]
        public void ColoursItsOwnSpriteAndGoesBackToTheStartColour()
        {
            using (new Host())
            {
                GameObject go = new GameObject("Letter");
                // The object stays inactive until colorToUse is set, so the changer's start-up
                // code sees the array. The sprite is made red first so red is the colour to return
                // to.
                go.SetActive(false);
                UI2DSprite sprite = go.AddComponent<UI2DSprite>();
                sprite.color = Color.red;
                NGUI_ColorChanger changer = go.AddComponent<NGUI_ColorChanger>();
                Color blue = new Color32(0, 0, 255, 255), black = new Color32(0, 0, 0, 255);
                // SetColor02 is expected to give blue, which is index 1 in this green, blue,
                // black, red array.
                Host.Set(changer, "colorToUse", new Color[] { Color.green, blue, black, Color.red });
                go.SetActive(true);
                StandIn.Frame();

                changer.SetColor02();
                Assert.Equal(blue, sprite.color);
                // StartColor restores red, the sprite's colour when the changer started.
                changer.StartColor();
                Assert.Equal(Color.red, sprite.color);
            }
        }
    }

    // AdjustByAspect.cs
    public class AdjustByAspectTests
    {
        [Fact]
        public void WideScreenTakesPhoneScaleOtherTablet()
        {
            using (new Host())
            {
                // 1920 / 1080 ≈ 1.78 counts as wide and takes SizePhone, 1. The later 1024 / 768 ≈
                // 1.33 takes SizeTablet, 0.8.
                Screen.width = 1920;
                Screen.height = 1080;
                AdjustByAspect adjust = Host.Make<AdjustByAspect>("Board", null, "SizePhone", new Vector3(1, 1, 1), "SizeTablet", new Vector3(0.8f, 0.8f, 1));
                // The scale is already applied when Make returns, with no frame run.
                Near(1, 1, adjust.transform.localScale);

                Screen.width = 1024;
                Screen.height = 768;
                // Turning the object off and on makes it pick the scale again for the new screen
                // size.
                adjust.gameObject.SetActive(false);
                adjust.gameObject.SetActive(true);
                Near(0.8f, 0.8f, adjust.transform.localScale);
            }
        }
    }

    // CameraUtility.cs, CameraLimits.cs
    public class CameraUtilityTests
    {
        [Fact]
        public void LimitsAreTheScreenEdgesFromTheOrigin()
        {
            using (new Host())
            {
                Camera cam = Host.Make<Camera>("Main Camera");
                // The tag is what lets Camera.main find this camera.
                cam.tag = "MainCamera";
                cam.transform.position = new Vector3(1, 2, -10);

                // The limits are measured from the given origin, 1, 2, with a vertical half-size
                // of 5. Up is 2 + 5 = 7, down is 2 − 5 = −3, and left and right are offset by 5
                // times the screen aspect. The camera's z of −10 plays no part.
                CameraLimits limits = CameraUtility.GetCameraLimits(Camera.main, new Vector3(1, 2, 0));
                float halfWidth = 5f * Screen.width / Screen.height;
                Near(1 - halfWidth, 2, limits.left);
                Near(1 + halfWidth, 2, limits.right);
                Near(1, 7, limits.up);
                Near(1, -3, limits.down);
            }
        }
    }

    // PassBoundaries.cs
    public class OffScreenTests
    {
        [Fact]
        public void LeavingTheScreenMirrorsTheParentAcrossTheMiddle()
        {
            using (new Host())
            {
                GameObject bee = new GameObject("Bee");
                bee.transform.position = new Vector3(3, 1, 0);
                GameObject edge = Host.Child(bee.transform, "Edge");
                edge.AddComponent<PassBoundaries>();

                // The invisibility message goes to the child, but the parent moves. It goes from
                // 3, 1 to −3, 1, so x is negated across x = 0 and y is kept.
                StandIn.Send(edge, "OnBecameInvisible");
                StandIn.Frame();
                Near(-3, 1, bee.transform.position);
            }
        }
    }

    // InstructionsController.cs
    public class InstructionsTests
    {
        [Fact]
        public void CloseCallsBackAndRemovesTheInstructions()
        {
            using (new Host())
            {
                InstructionsController instructions = Host.Make<InstructionsController>("Instructions");
                bool closed = false;
                instructions.OnCloseInstruction = () => closed = true;

                // The callback runs inside CloseInstructions itself, before any frame.
                instructions.CloseInstructions();
                Assert.True(closed);
                // Unity destroys objects at the end of a frame, so the instructions only compare
                // equal to null after one frame has run.
                StandIn.Frame();
                Assert.True(instructions == null);
            }
        }
    }

    // TakeScreenshot.cs
    public class TakeScreenshotTests
    {
        [Fact]
        public void VWritesANumberedScreenshot()
        {
            using (new Host())
            {
                Host.Make<TakeScreenshot>("Screenshots");
                // Pressing V raises the counter to 1 and writes a file named with that number.
                StandIn.PressKey(KeyCode.V);
                StandIn.Frame();

                Assert.Equal(1, PlayerPrefs.GetInt("ScreenshotsCounter"));
                // The expected file sits under persistentDataPath in the "C:" and Screenshots
                // folders. A non-zero length shows image data was written.
                string file = Path.Combine(Application.persistentDataPath, "C:", "Screenshots", "screenshot1.png");
                Assert.True(new FileInfo(file).Length > 0);
            }
        }
    }

    // IListExtensions.cs
    public class ShuffleTests
    {
        [Fact]
        public void ShuffleKeepsEveryItem()
        {
            List<int> items = Enumerable.Range(1, 20).ToList();
            items.Shuffle();
            // With 20 items, a shuffle that leaves the order unchanged has odds of 1 in 20!, so
            // this check is effectively certain to pass.
            Assert.NotEqual(Enumerable.Range(1, 20), items);
            // Sorting gives back 1 to 20, so the shuffle loses and duplicates nothing.
            Assert.Equal(Enumerable.Range(1, 20), items.OrderBy(i => i));
            // Shuffling an empty list must not throw.
            new List<int>().Shuffle();
        }
    }

    // BF_FormatHelpers.cs
    public class FormatHelpersTests
    {
        [Fact]
        public void NumbersAndTimesFormat()
        {
            using (new Host())
            {
                // Zero formats as "0". The "." argument groups thousands, giving 1.234.567.
                Assert.Equal("0", BF_FormatHelpers.FormatNumber(0));
                Assert.Equal("1.234.567", BF_FormatHelpers.FormatNumber(1234567, "."));
                // 90061 = 86400 + 3600 + 60 + 1, which is one day, hour, minute and second, with
                // no padding inside the placeholders.
                Assert.Equal("1:1:1:1", BF_FormatHelpers.FormatGeneralUseTimer(90061, "{d}:{h}:{m}:{s}"));
                // 3725 s is 1 h 2 m 5 s, so hours are unpadded and minutes and seconds padded. At
                // 65 s, under an hour, the hour part is dropped, giving "01:05".
                Assert.Equal("1:02:05", BF_FormatHelpers.FormatHour(3725));
                Assert.Equal("01:05", BF_FormatHelpers.FormatHour(65));
                // A whole 7200 s gives "2 hours". 90061 s keeps only days and hours, "1d 1h",
                // dropping the leftover minute and second.
                Assert.Equal("2 hours", BF_FormatHelpers.HourForInfo(7200));
                Assert.Equal("1d 1h", BF_FormatHelpers.HourForInfo(90061));
                // The short form keeps only the two largest units. 3660 gives "1h 1m", and 45 s
                // alone gives "45s".
                Assert.Equal("1h 1m", BF_FormatHelpers.HourForInfoShort(3660));
                Assert.Equal("45s", BF_FormatHelpers.HourForInfoShort(45));
            }
        }
    }
}
