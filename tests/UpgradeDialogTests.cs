/*
 * Drives the upgrade dialog's view model through Host, which writes small families in the stub's
 * XML file form into temporary source and destination folders, opens the sample project and resets
 * the saved settings the view model starts from. The first tests check how the source folder is
 * listed: backups left out, recursion, include and exclude patterns, and how source and
 * destination releases set each row's selectable flag, release texts and icon. The upgrade tests
 * run ButtonUpgrade and read the written files back through Host.Saved. The last ones cover
 * purging before 2024, saving settings on close and the title.
 */
namespace YARFU.Tests
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using MaterialDesignThemes.Wpf;
    using Xunit;
    using YARFU.Properties;

    public class UpgradeDialogTests
    {
        /// <summary>
        /// Sorts ordinally, so '.' (0x2E) comes before digits and letters: Door.0001.txt.rfa
        /// precedes Door.001.rfa, which precedes Door2024.rfa, as one expected array below shows.
        /// </summary>
        private static string[] Names(ViewModel.YARFU_ViewModel vm)
        {
            return vm.Families2Upgrade.Select(f => f.Name).OrderBy(n => n, System.StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void Lists_the_families_of_the_source_folder()
        {
            using (var host = new Host())
            {
                host.Family(Path.Combine(host.Source, "Door.rfa"), "2022");
                host.Family(Path.Combine(host.Destination, "Door.rfa"), "2022");
                // A dot and four digits before .rfa mark this file as a backup, so it is left out
                // of the list.
                host.Family(Path.Combine(host.Source, "Door.0001.rfa"), "2022");
                // Lies in a subfolder, so it appears only once Recursive is set at the end.
                host.Family(Path.Combine(host.Source, "sub", "Window.rfa"), "2023");
                // Not a family, yet it is listed as a disabled row rather than dropped.
                File.WriteAllText(Path.Combine(host.Source, "Notes.rfa"), "no family");
                // Written and then opened in the stub, which makes it the active document; the
                // asserts expect it disabled like Notes.rfa.
                host.Open(host.Family(Path.Combine(host.Source, "Open.rfa"), "2022"));

                var vm = host.Dialog();

                Assert.Equal(new[] { "Door.rfa", "Notes.rfa", "Open.rfa" }, Names(vm));
                var door = Host.Listed(vm, "Door.rfa");
                Assert.True(door.Selected && door.Selectable);
                // Both releases are read from files: the source copy and the same-named copy in
                // the destination folder, each 2022 here.
                Assert.Equal(new[] { "2022", "2022" }, new[] { door.SourceRelease, door.DestinationRelease });
                Assert.Equal(PackIconKind.CheckBold, door.Status);
                foreach (string name in new[] { "Notes.rfa", "Open.rfa" })
                {
                    var dimmed = Host.Listed(vm, name);
                    Assert.False(dimmed.Selected || dimmed.Selectable);
                    Assert.Equal("Disabled", dimmed.UpgradeStatus);
                    Assert.Equal(PackIconKind.DisabledByDefault, dimmed.Status);
                }
                // Upgrading stays enabled with Door.rfa selected, although two rows are disabled.
                Assert.True(vm.UpgradeEnabled);

                // Setting Recursive relists the folder at once; the backup stays out and
                // Window.rfa from sub is added.
                vm.Recursive = true;

                Assert.Equal(new[] { "Door.rfa", "Notes.rfa", "Open.rfa", "Window.rfa" }, Names(vm));
            }
        }

        [Fact]
        public void Releases_decide_whether_a_family_is_selectable_and_its_icon()
        {
            using (var host = new Host())
            {
                // Host runs release 2024, so Current equals it, Newer is above it and the rest are
                // below it.
                host.Family(Path.Combine(host.Source, "Current.rfa"), "2024");
                host.Family(Path.Combine(host.Source, "Newer.rfa"), "2025");
                host.Family(Path.Combine(host.Source, "Upgraded.rfa"), "2023");
                host.Family(Path.Combine(host.Destination, "Upgraded.rfa"), "2024");
                host.Family(Path.Combine(host.Source, "Broken.rfa"), "2023");
                // An unreadable destination copy gives the text Error as its release.
                File.WriteAllText(Path.Combine(host.Destination, "Broken.rfa"), "no family");

                var vm = host.Dialog();

                // A family already at the running release stays selectable, and it has no
                // destination copy to read.
                var current = Host.Listed(vm, "Current.rfa");
                Assert.True(current.Selectable);
                Assert.Equal("", current.DestinationRelease);
                Assert.Equal(PackIconKind.HelpCircle, current.Status);
                // A family from a newer release than the running one cannot be selected.
                Assert.False(Host.Listed(vm, "Newer.rfa").Selectable);
                Assert.Equal(PackIconKind.DisabledByDefault, Host.Listed(vm, "Newer.rfa").Status);
                Assert.Equal("2024", Host.Listed(vm, "Upgraded.rfa").DestinationRelease);
                Assert.Equal(PackIconKind.HelpCircle, Host.Listed(vm, "Upgraded.rfa").Status);
                Assert.Equal("Error", Host.Listed(vm, "Broken.rfa").DestinationRelease);
                Assert.Equal(PackIconKind.HelpCircle, Host.Listed(vm, "Broken.rfa").Status);
            }
        }

        [Fact]
        public void Only_a_dot_and_four_digits_before_rfa_mark_a_backup()
        {
            using (var host = new Host())
            {
                // Door.0002 is the only backup here: Door2024 has no dot, Door.001 has three
                // digits, and in Door.0001.txt the digits are not right before .rfa.
                foreach (string name in new[] { "Door.0002.rfa", "Door2024.rfa", "Door.001.rfa", "Door.0001.txt.rfa" })
                    host.Family(Path.Combine(host.Source, name), "2022");

                Assert.Equal(new[] { "Door.0001.txt.rfa", "Door.001.rfa", "Door2024.rfa" }, Names(host.Dialog()));
            }
        }

        [Fact]
        public void A_saved_folder_that_is_gone_shows_the_placeholder_and_disables_upgrading()
        {
            using (var host = new Host())
            {
                // This folder is never created, as if it had been deleted since the settings were
                // saved.
                Settings.Default.source_path = Path.Combine(host.Folder, "gone");

                var vm = host.Dialog();

                Assert.Equal("<Please Select a Valid Directory>", vm.SourcePath);
                Assert.Empty(vm.Families2Upgrade);
                Assert.False(vm.UpgradeEnabled);
                Assert.False(vm.DestinationEnabled);
            }
        }

        [Fact]
        public void The_destination_can_be_chosen_once_the_source_folder_exists()
        {
            using (var host = new Host())
            {
                host.Family(Path.Combine(host.Source, "Door.rfa"), "2022");
                // Only the destination is missing here; the source exists and holds Door.rfa.
                Settings.Default.destination_path = Path.Combine(host.Folder, "gone");
                var vm = host.Dialog();
                var raised = new List<string>();
                vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

                // Setting Recursive must raise a DestinationEnabled change along with the
                // relisting, so a bound control picks up the new state; the handler above records
                // every raised name.
                vm.Recursive = true;

                Assert.True(vm.DestinationEnabled);
                Assert.Contains("DestinationEnabled", raised);
                Assert.Equal("<Please Select a Valid Directory>", vm.DestinationPath);
                // The missing destination alone keeps upgrading off, although Door.rfa is listed.
                Assert.False(vm.UpgradeEnabled);
            }
        }

        [Fact]
        public void Include_and_exclude_filters_narrow_the_list_at_once()
        {
            using (var host = new Host())
            {
                foreach (string name in new[] { "Door.rfa", "DoorFrame.rfa", "Window.rfa" })
                    host.Family(Path.Combine(host.Source, name), "2022");
                var vm = host.Dialog();

                // Matching ignores case: ^door keeps both names that start with Door and drops
                // Window.rfa.
                vm.RegExFilter = "^door";
                Assert.Equal(new[] { "Door.rfa", "DoorFrame.rfa" }, Names(vm));

                // The exclude pattern applies on top of the include one and also ignores case, so
                // FRAME removes DoorFrame.rfa.
                vm.RegExMinusFilter = "FRAME";
                Assert.Equal(new[] { "Door.rfa" }, Names(vm));
            }
        }

        [Fact]
        public void An_empty_or_invalid_pattern_filters_nothing()
        {
            using (var host = new Host())
            {
                foreach (string name in new[] { "Door.rfa", "Window.rfa" })
                    host.Family(Path.Combine(host.Source, name), "2022");
                var vm = host.Dialog();

                // Both patterns fail to parse, one an unclosed character class and one an unclosed
                // group; setting them does not throw and removes no row.
                vm.RegExFilter = "[door";
                vm.RegExMinusFilter = "(window";
                Assert.Equal(new[] { "Door.rfa", "Window.rfa" }, Names(vm));

                // Empty patterns likewise leave every family listed.
                vm.RegExFilter = "";
                vm.RegExMinusFilter = "";
                Assert.Equal(new[] { "Door.rfa", "Window.rfa" }, Names(vm));
            }
        }

        [Fact]
        public void Upgrade_saves_the_selected_families_with_a_3D_preview_into_the_destination()
        {
            using (var host = new Host())
            {
                host.Family(Path.Combine(host.Source, "Door.rfa"), "2022");
                // A side file with the family's base name is copied to the destination along with
                // it, as the catalog check below shows.
                File.WriteAllText(Path.Combine(host.Source, "Door.txt"), "catalog");
                // The older copy already in the destination is overwritten by the upgraded one.
                host.Family(Path.Combine(host.Destination, "Door.rfa"), "2022");
                // Reused already holds a View3D named NVFamilyPreview with Id 8, which becomes its
                // preview instead of a new view.
                host.Family(Path.Combine(host.Source, "Reused.rfa"), "2023",
                    Host.Elements + "<Element Id='8' Class='View3D' Name='NVFamilyPreview' Category='OST_Views' Type='3' />");
                host.Family(Path.Combine(host.Source, "Skipped.rfa"), "2022");
                // Newer is above the running release, so it cannot be selected and, like the
                // unchecked Skipped.rfa, is not written.
                host.Family(Path.Combine(host.Source, "Newer.rfa"), "2025");
                var vm = host.Dialog();
                // Preview choice 1 gives a 3D view; with orientation 3 and graphics choice 2, the
                // saved view below has forward (0, 0, -1) and MODEL_GRAPHICS_STYLE_IOS 3.
                vm.SelectedPreviewIndex = 1;
                vm.Selected3DViewIndex = 3;
                vm.SelectedGraphicsIndex = 2;
                vm.ExportPreviewImage = true;
                vm.PurgeUnused = true;
                Host.Listed(vm, "Skipped.rfa").Selected = false;

                vm.ButtonUpgrade.Execute(null);

                // Host.Saved fails unless a PNG preview follows the saved XML.
                XElement door = Host.Saved(Path.Combine(host.Destination, "Door.rfa"));
                XElement view = Host.Element(door, "NVFamilyPreview");
                Assert.Equal("2024", (string)door.Attribute("Format"));
                Assert.Equal((string)view.Attribute("Id"), (string)door.Attribute("PreviewViewId"));
                // The created preview view is also the view left active in the saved file.
                Assert.Equal((string)view.Attribute("Id"), (string)door.Attribute("ActiveView"));
                Assert.Equal("(0, 0, -1)", (string)view.Attribute("ForwardDirection"));
                Assert.Equal("3", (string)view.Attribute("MODEL_GRAPHICS_STYLE_IOS"));
                Assert.Equal("true", (string)view.Attribute("SmoothEdges"));
                Assert.Equal("catalog", File.ReadAllText(Path.Combine(host.Destination, "Door.txt")));
                // Unused types are purged, the 3D view's type is kept, and the exported preview is
                // the family type's image.
                Assert.Equal(new[] { "3D View", "Door.rfa.png" }, door.Elements("Element").Where(e => e.Attribute("Class").Value.EndsWith("Type")).Select(e => (string)e.Attribute("Name")));
                Assert.Equal((string)Host.Element(door, "Door.rfa.png").Attribute("Id"), (string)door.Element("FamilyType").Attribute("FAMILY_THUMBNAIL"));
                Assert.True(File.Exists(Path.Combine(host.Destination, "images", "Door.rfa.png")));

                XElement reused = Host.Saved(Path.Combine(host.Destination, "Reused.rfa"));
                Assert.Equal("8", (string)reused.Attribute("PreviewViewId"));
                // Only one View3D is present, so the existing view was reused rather than joined
                // by a second.
                Assert.Single(reused.Elements("Element"), e => (string)e.Attribute("Class") == "View3D");

                // Only the upgraded families, the copied side file and the images folder end up in
                // the destination.
                Assert.Equal(new[] { "Door.rfa", "Door.txt", "Reused.rfa", "images" },
                    Directory.EnumerateFileSystemEntries(host.Destination).Select(Path.GetFileName).OrderBy(n => n, System.StringComparer.Ordinal));
                // The row's destination release is read again after upgrading.
                Assert.Equal("2024", Host.Listed(vm, "Door.rfa").DestinationRelease);
                // Each upgraded family is closed again, leaving one document open.
                Assert.Single(host.Revit.Application.Documents.Cast<object>());
            }
        }

        [Fact]
        public void The_current_view_or_the_floor_plan_can_be_the_preview()
        {
            using (var host = new Host())
            {
                // Host leaves SelectedPreviewIndex at 0, the current-view choice, under which no
                // preview view is set.
                host.Family(Path.Combine(host.Source, "Door.rfa"), "2022");
                // Only ceiling plans: the floor plan choice leaves this family's preview unset.
                host.Family(Path.Combine(host.Source, "Ceiling.rfa"), "2022", Host.Elements.Replace("'FloorPlan'", "'CeilingPlan'"));
                var vm = host.Dialog();
                vm.PurgeUnused = true;

                vm.ButtonUpgrade.Execute(null);

                XElement current = Host.Saved(Path.Combine(host.Destination, "Door.rfa"));
                Assert.Null(current.Attribute("PreviewViewId"));
                // Purging keeps the two plans and element 4 and drops elements 3, 5, 6 and 7,
                // including 7 even though the unused 6 refers to it.
                Assert.Equal(new[] { "1", "2", "4" }, current.Elements("Element").Select(e => (string)e.Attribute("Id")));

                // Index 2 chooses the floor plan; this second run overwrites the Door.rfa written
                // by the first.
                vm.SelectedPreviewIndex = 2;
                vm.ButtonUpgrade.Execute(null);

                XElement plan = Host.Element(Host.Saved(Path.Combine(host.Destination, "Door.rfa")), "Ref. Level");
                Assert.Equal("1", (string)plan.Document.Root.Attribute("PreviewViewId"));
                Assert.Equal(new[] { "10", "Fine", "4" }, new[] { "Scale", "DetailLevel", "MODEL_GRAPHICS_STYLE_IOS" }.Select(k => (string)plan.Attribute(k)));
                Assert.Null(Host.Saved(Path.Combine(host.Destination, "Ceiling.rfa")).Attribute("PreviewViewId"));
            }
        }

        /// <summary>
        /// Orientation 0 gives the diagonal unit vector, 1/√3 ≈ 0.577 on each axis. Reversing
        /// negates x and y and keeps z, while orientation 4, (0, 0, 1), stays as it is with reverse
        /// set.
        /// </summary>
        [Theory]
        [InlineData(0, false, "(0.577350269189626, -0.577350269189626, -0.577350269189626)")]
        [InlineData(0, true, "(-0.577350269189626, 0.577350269189626, -0.577350269189626)")]
        [InlineData(4, true, "(0, 0, 1)")]
        public void The_3D_preview_takes_the_chosen_orientation_and_reverses_only_the_standard_one(int orientation, bool reverse, string forward)
        {
            using (var host = new Host())
            {
                host.Family(Path.Combine(host.Source, "Door.rfa"), "2022");
                var vm = host.Dialog();
                vm.SelectedPreviewIndex = 1;
                vm.Selected3DViewIndex = orientation;
                vm.Reverse3DView = reverse;

                vm.ButtonUpgrade.Execute(null);

                XElement view = Host.Element(Host.Saved(Path.Combine(host.Destination, "Door.rfa")), "NVFamilyPreview");
                Assert.Equal(forward, (string)view.Attribute("ForwardDirection"));
            }
        }

        [Fact]
        public void Purge_is_off_and_disabled_before_Revit_2024()
        {
            using (var host = new Host("2023"))
            {
                // Purging is asked for in the saved settings, but under release 2023 the view
                // model turns it off and disables the option.
                Settings.Default.purge_unused = true;

                var vm = host.Dialog();

                Assert.False(vm.PurgeUnused);
                Assert.False(vm.PurgeEnabled);
            }
        }

        [Fact]
        public void Close_saves_the_folders_and_options_and_asks_the_window_to_close()
        {
            using (var host = new Host())
            {
                var vm = host.Dialog();
                bool closed = false;
                // A window would close on this event; here the flag only records that it fired.
                vm.YARFU_Model.OnRequestClose += (s, e) => closed = true;
                vm.Recursive = true;
                vm.SelectedPreviewIndex = 2;
                vm.Selected3DViewIndex = 4;
                vm.ExportPreviewImage = true;

                vm.ButtonClose.Execute(null);
                // Reload discards in-memory values and reads the stored settings, so the asserts
                // see only what Close saved.
                Settings.Default.Reload();

                Assert.True(closed);
                // Source and destination come from Host; the other four values were changed above
                // before closing.
                Assert.Equal(new object[] { host.Source, host.Destination, true, 2, 4, true },
                    new object[] { Settings.Default.source_path, Settings.Default.destination_path, Settings.Default.recursive,
                        Settings.Default.selected_preview_index, Settings.Default.selected_3dview_index, Settings.Default.export_preview_image });
            }
        }

        [Fact]
        public void Title_is_the_product_name_and_version()
        {
            // The view model still needs Host's Revit stub and settings to be built, even when
            // only the title is read.
            using (var host = new Host())
                Assert.Equal("YARFU v0.5.2 * PREVIEW DEVELOPMENT VERSION *", host.Dialog().ApplicationTitle);
        }
    }
}
