using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Desktop.AddIns;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.FullMotionVideoAddin;
using ESRI.ArcGIS.Video.FullMotionVideoAddin.Internal;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using Xunit;

namespace ESRI.ArcGIS.Video.Tests
{
    /// <summary>
    /// The add-in's start as the host drives it. The extension is made without its constructor,
    /// whose licence check refuses, and is set as the instance as the constructor does after it.
    /// </summary>
    [Collection("Host application")]
    public class AddInStartTests
    {
        // The add-in keeps the first application it finds for the whole process.
        static readonly ApplicationClass Application = new ApplicationClass();
        static readonly DockableWindowClass ManagerWindow = new DockableWindowClass();

        static AddInStartTests()
        {
            Application.AddDockableWindow("ESRI_ArcGIS_Video_ArcMapVideoAddin_VideoManagerDockableWindow", ManagerWindow);
        }

        [Fact]
        public void HookLookupFindsTheFirstHookOfTheTypeUntilShutdown()
        {
            var first = new AddInStartupObject();
            var application = new ApplicationClass();
            // A hook that is not an application is accepted, but nothing is recorded, so the
            // lookup still returns null.
            Assert.True(first.HostInitialize("not an application"));
            Assert.Null(AddInStartupObject.GetHook<IMxApplication>());

            // Once an application is held, later starts return false and the first application
            // stays the hook, even when another one is passed.
            Assert.False(new AddInStartupObject().HostInitialize(application));
            Assert.False(new AddInStartupObject().HostInitialize(new ApplicationClass()));
            Assert.Same(application, AddInStartupObject.GetHook<IMxApplication>());
            // The startup object that started first stays the one returned, not any of the later
            // ones.
            Assert.Same(first, AddInStartupObject.GetThis());

            // Shutting down the first startup object clears both the hook and the instance.
            first.HostShutdown();
            Assert.Null(AddInStartupObject.GetHook<IMxApplication>());
            Assert.Null(AddInStartupObject.GetThis());
        }

        [Theory]
        [InlineData(ExtensionState.Enabled, true)]
        [InlineData(ExtensionState.Disabled, false)]
        [InlineData(null, false)]
        public void CommandsAreEnabledOnlyWhileTheExtensionIsEnabled(ExtensionState? state, bool enabled)
        {
            var startup = new AddInStartupObject();
            startup.HostInitialize(Application);
            // Shown first, so the Disabled case proves that HostSetState hides it.
            ManagerWindow.Show(true);
            // A null state means no extension instance at all, and every button and tool must then
            // report disabled.
            FullMotionVideoExtension extension = state.HasValue ? BehindLicenceCheck() : null;
            // "instance" is static, so it is set with a null target. The finally block resets it
            // so later tests in the collection do not see it.
            Set(null, "instance", extension);
            try
            {
                if (extension != null)
                {
                    Assert.True(extension.HostSetState(state.Value));
                    Assert.Equal(enabled, ManagerWindow.Visible);
                }
                foreach (Button button in new Button[] { new PlayArchivedVideoButton(), new PlayLiveVideoStreamButton(), new ShowVideoManagerWindowButton(), new ShowVideoSearchWindowButton() })
                {
                    button.HostUpdate();
                    Assert.Equal(enabled, button.Enabled);
                }
                foreach (Tool tool in new Tool[] { new DrawVideoSearchAreaTool(), new DisplayMapPointOnVideoTool() })
                {
                    tool.HostUpdate();
                    Assert.Equal(enabled, tool.Enabled);
                }
            }
            finally
            {
                Set(null, "instance", null);
                startup.HostShutdown();
            }
        }

        /// <summary>
        /// The session's settings and videos travel with the map document. SavedData and the view
        /// model hold WPF types, so this runs only where WPF runs.
        /// </summary>
        [WpfFact]
        public void SaveWritesTheSessionThatLoadReadsBack()
        {
            Wpf.Run(() =>
            {
                ArcMap.Application = Application;
                var viewModel = new MasterVideoVM();
                viewModel.MasterVideoVMController.FollowExtentType = FollowExtentType.Manual;
                viewModel.MasterVideoVMController.UnitsOfMeasure = UnitsOfMeasure.Metric;
                viewModel.MasterVideoVMController.AutoCompleteUdpAddressCollection.Add("udp://127.0.0.1:5000");
                FullMotionVideoExtension saving = BehindLicenceCheck();
                // HostSave copies the global settings from this view model into savedData, so the
                // uninitialised extension needs both fields.
                Set(saving, "masterVideoVM", viewModel);
                Set(saving, "savedData", new SavedData());
                var document = new MemoryStream();
                saving.HostSave(document);

                // Rewound so that HostLoad reads from the first byte that was written.
                document.Position = 0;
                FullMotionVideoExtension opened = BehindLicenceCheck();
                opened.HostLoad(document);
                var data = (SavedData)Field("savedData").GetValue(opened);
                Assert.Equal(FollowExtentType.Manual, data.GlobalFollowExtentType);
                Assert.Equal(UnitsOfMeasure.Metric, data.GlobalUnitsOfMeasure);
                Assert.Contains("udp://127.0.0.1:5000", data.GlobalAutoCompleteUdpAddressCollection);
                Assert.Equal(0, data.Videos.GetNumEntries());
            });
        }

        /// <summary>The extension without its constructor; the tests set what it sets after the licence check.</summary>
        static FullMotionVideoExtension BehindLicenceCheck()
        {
            // GetUninitializedObject runs no constructor and no field initialisers, so every field
            // stays null or zero until set here.
            return (FullMotionVideoExtension)FormatterServices.GetUninitializedObject(typeof(FullMotionVideoExtension));
        }

        static FieldInfo Field(string name)
        {
            // The flags include Static so that the same lookup finds the instance fields and the
            // static "instance".
            return typeof(FullMotionVideoExtension).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        }

        static void Set(FullMotionVideoExtension extension, string name, object value)
        {
            Field(name).SetValue(extension, value);
        }
    }
}
