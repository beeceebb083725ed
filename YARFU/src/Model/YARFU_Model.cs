/*
 * Scans a source folder for Revit family (.rfa) files and upgrades the chosen ones by opening each
 * in the running Revit session and saving it into a destination folder, optionally setting a
 * preview view, purging unused elements and embedding a preview PNG. The constructor loads
 * persisted settings, checks the folders and calls fill_all_families. That method builds the full
 * row list and then calls refresh_ui, which applies the include/exclude regex filters into the
 * bound collection and recomputes upgrade_enabled. The folder buttons change a path and rescan.
 * button_upgrade processes every selected, selectable row, then deletes backup files and the temp
 * folder, reopens a dummy family and rescans. button_close writes the settings back and raises
 * OnRequestClose.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using MaterialDesignThemes.Wpf;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using YARFU.Properties;
using Application = Autodesk.Revit.ApplicationServices.Application;
using SaveOptions = Autodesk.Revit.DB.SaveOptions;
using Settings = YARFU.Properties.Settings;
using Visibility = System.Windows.Visibility;

namespace YARFU.Model
{
    /// <summary>
    /// Dialog state is kept in public fields, and PropertyChanged is raised with names such as
    /// "UpgradeEnabled", "SourcePath" and "DestinationPath", which differ from the field names.
    /// </summary>
    public class YARFU_Model : INotifyPropertyChanged
    {
        // member-variable that indicates if the reverse 3d-view is selected
        public bool reverse_3d_view = false;
        // member-variable that indicates if the 3d-control (options & 3d-view) should be enabled
        public bool set3d_view_enabled = false;
        // member-variable that indicates if the "Upgrade"-Button is enabled
        public bool upgrade_enabled = false;
        // member-variable that indicates if the "Destination path"-Button is enabled
        public bool destination_enabled = false;
        /// <summary>
        /// Document that was active when the dialog opened; its VersionNumber gates purging and
        /// picks the dummy family, and its active view supplies the show_me element in
        /// button_upgrade.
        /// </summary>
        private Document doc;
        private UIApplication uiapp;
        /// <summary>
        /// UI side of the starting document; button_upgrade and get_the_dummy call ShowElements on
        /// it to switch the focus back from each family.
        /// </summary>
        private UIDocument uidoc;
        /* properties, namely the selected source and destination folders.
         * Due to the way Settings work in this ancient .NET Framework app,
         * the readonly keyword can't be used here.
         */
        public string source_path = Settings.Default.source_path;
        public string destination_path = Settings.Default.destination_path;
        /// <summary>
        /// Loaded from settings, but the constructor forces it to false before Revit 2024, and
        /// button_close then saves that false back.
        /// </summary>
        public bool purge_unused = Settings.Default.purge_unused;
        /// <summary>
        /// A purge runs only when both this flag and purge_unused are true.
        /// </summary>
        public bool purge_enabled = true;
        public bool recursive = Settings.Default.recursive;
        /// <summary>
        /// 0 keeps the existing preview and only purges, 1 builds or reuses the "NVFamilyPreview"
        /// 3D view, and 2 uses a floor plan; any other value sets no preview and never purges.
        /// </summary>
        public int selected_preview_index = Settings.Default.selected_preview_index;
        /// <summary>
        /// Picks one of five orientations (0 to 4) in set_3d_view; any other value keeps the
        /// default orientation.
        /// </summary>
        public int selected_3dview_index = Settings.Default.selected_3dview_index;
        /// <summary>
        /// Zero-based here, and written as index + 1 into the view's graphics style parameter.
        /// </summary>
        public int selected_graphics_index = Settings.Default.selected_graphics_index;
        public bool export_preview_image = Settings.Default.export_preview_image;
        /// <summary>
        /// Include pattern for file names; when it is empty or invalid, no rows are filtered out.
        /// Neither filter is saved by button_close.
        /// </summary>
        public string regexfilter = "";
        /// <summary>
        /// Exclude pattern: a name it matches is hidden; when it is empty or invalid, nothing is
        /// hidden.
        /// </summary>
        public string regexminusfilter = "";



        /* Observable collection type is needed here to make sure the
         * list updates correctly on the form.
         */
        public ObservableCollection<Family2Upgrade>
            families2upgrade;

        /// <summary>
        /// Unfiltered result of the last scan; families2upgrade is rebuilt from it on every refresh
        /// so filter edits need no rescan.
        /// </summary>
        private IList<Family2Upgrade> all_families = new List<Family2Upgrade>();

        /// <summary>
        /// One grid row per scanned family. Only rows with both Selected and Selectable true are
        /// upgraded.
        /// </summary>
        public class Family2Upgrade
        {
            public string Name { get; set; }
            public string Path { get; set; }
            /// <summary>
            /// Raw BasicFileInfo.Format string, such as "2023"; fill_all_families also parses it as
            /// an integer to compare with the running release.
            /// </summary>
            public string SourceRelease { get; set; }
            /// <summary>
            /// Set to "" when no same-named file exists at the destination, and to "Error" when
            /// that file's info can't be read.
            /// </summary>
            public string DestinationRelease { get; set; }
            public bool Selected { get; set; }
            public bool Selectable { get; set; }
            public string UpgradeStatus { get; set; }
            /// <summary>
            /// Icon for the grid: CheckBold when the source and destination releases match,
            /// HelpCircle when they differ or no destination file exists, and DisabledByDefault for
            /// rows that can't be upgraded.
            /// </summary>
            public PackIconKind Status { get; set; }
        }

        /* constructor
         */
        public YARFU_Model(ExternalCommandData commandData)
        {
            uiapp = commandData.Application;
            uidoc = uiapp.ActiveUIDocument;
            doc = uidoc.Document;

            // The placeholder text isn't a directory, so every later Directory.Exists check fails
            // and upgrading stays disabled until a real folder is picked.
            if (!Directory.Exists(source_path))
                source_path = "<Please Select a Valid Directory>";
            if (!Directory.Exists(destination_path))
                destination_path = "<Please Select a Valid Directory>";

            // VersionNumber is parsed as an integer; for example, "2023" gives 2023 < 2024, so
            // purging is switched off and greyed out.
            if (Convert.ToInt32(doc.Application.VersionNumber) < 2024)
            {
                purge_unused = false;
                purge_enabled = false;
            }

            // The 3D options are only relevant when the preview mode is the 3D view (index 1).
            if (selected_preview_index == 1)
                set3d_view_enabled = true;

                // add all the rfa-Files of the source-path to the observable list
                families2upgrade = new ObservableCollection<Family2Upgrade>();
                // The collection must be created first, because fill_all_families ends in
                // refresh_ui, which clears and refills it.
                fill_all_families();
        }








        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Raised by button_close after the settings are saved, so that the view can close itself.
        /// </summary>
        public event EventHandler OnRequestClose;






        /// <summary>
        /// Replaces all_families with a fresh scan of source_path and then refreshes the visible
        /// list; a missing source folder leaves the list empty, but refresh_ui still runs and
        /// clears the grid.
        /// </summary>
        public void fill_all_families()
        {
            // start clean
            all_families = new List<Family2Upgrade>();

            if (Directory.Exists(source_path))
            {
                // Get all files in the directory
                SearchOption search_option =
                    SearchOption.TopDirectoryOnly;
                // recursive switches the scan to every subfolder.
                if (recursive == true) search_option = SearchOption.AllDirectories;
                else search_option = SearchOption.TopDirectoryOnly;

                // Files matching is_backup_rfa, such as "Chair.0001.rfa", are skipped, so Revit
                // backup copies never appear as rows.
                foreach (string fam in Directory.GetFiles(
                    source_path, "*.rfa", search_option))
                {
                    // check if it's a backup-platform-rfa
                    if (is_backup_rfa(fam) == false)
                    {
                        // make new record for data grid
                        Family2Upgrade f = new Family2Upgrade();
                        f.Name = System.IO.Path.GetFileName(fam);
                        f.Path = fam;

                        // #6: skip family upgrade if it was created with a Revit release that's newer than this plugin!
                        try
                        {
                            // BasicFileInfo.Extract reads the release from the file without
                            // opening it; an Autodesk InvalidOperationException raised here is
                            // caught below and turns the row into a disabled one.
                            var basic_family_info = BasicFileInfo.Extract(fam);
                            f.SourceRelease = basic_family_info.Format;
                            // A family saved by a newer release is disabled; for example, Format
                            // "2025" against VersionNumber "2024" gives 2025 > 2024. A family
                            // whose document is already open, as judged by open_in_background, is
                            // disabled as well.
                            if (Convert.ToInt32(basic_family_info.Format) > Convert.ToInt32(doc.Application.VersionNumber)
                                || open_in_background(fam) == true)
                            {
                                // create a record for data grid
                                // dim this one, because it's not compatible with this plugin
                                f.Selected = false;
                                f.Selectable = false;
                                f.Status = PackIconKind.DisabledByDefault;
                                f.UpgradeStatus = "Disabled";
                            }
                            else
                            {
                                // Compatible rows start selected, so by default every compatible
                                // family is upgraded.
                                f.UpgradeStatus = "";
                                // create a record for data grid
                                // Select family to be upgraded
                                f.Selected = true;
                                f.Selectable = true;

                                // get the family's current release from the destination-path, if the same exists already in there
                                if (File.Exists(destination_path + "\\" + f.Name))
                                {
                                    try
                                    {
                                        var basic_family_info_at_destination = BasicFileInfo.Extract(destination_path + "\\" + f.Name);
                                        f.DestinationRelease = basic_family_info_at_destination.Format;
                                    }
                                    catch
                                    {
                                        // "Error" never equals a release string, so such a row
                                        // gets the HelpCircle icon below.
                                        f.DestinationRelease = "Error";
                                    }

                                    // Plain string comparison: "2024" at both ends gives
                                    // CheckBold, while "2023" against "2024" gives HelpCircle.
                                    if (f.SourceRelease == f.DestinationRelease)
                                    {
                                        // set check-icon in datagrid: same release source <> destination!
                                        f.Status = PackIconKind.CheckBold;
                                    }
                                    else
                                    {
                                        // set help-icon in datagrid: release at destination is different!
                                        f.Status = PackIconKind.HelpCircle;
                                    }
                                }
                                else
                                {
                                    // set placeholder in datagrid: file does not exist at destination
                                    f.DestinationRelease = "";
                                    f.Status = PackIconKind.HelpCircle;
                                }
                            }
                        }
                        catch (Autodesk.Revit.Exceptions.InvalidOperationException)
                        {
                            // create a record for data grid
                            // dim this one, because it's not compatible with this plugin
                            f.Selected = false;
                            // Disabled rows can't be ticked in the grid, and button_upgrade skips
                            // them.
                            f.Selectable = false;
                            f.Status = PackIconKind.DisabledByDefault;
                            f.UpgradeStatus = "Disabled";
                        }

                        // add this family to the member-list of all families
                        all_families.Add(f);
                    }
                }
            }


            // Runs even when the source folder is missing, so the grid and upgrade_enabled always
            // reflect the current scan.
            refresh_ui();
        }

        /// <summary>
        /// upgrade_enabled starts true, and each failed check sets it to false: no visible rows,
        /// either folder missing, or either path not rooted.
        /// </summary>
        public void refresh_ui()
        {
            upgrade_enabled = true;
            // The destination is chosen once a source folder exists: its browser starts there.
            destination_enabled = Directory.Exists(source_path);

            // Clearing and refilling keeps the same collection instance, so the grid binding stays
            // attached.
            families2upgrade.Clear();

            if (all_families.Count > 0)
            {
                foreach (Family2Upgrade f in
                all_families)
                {
                    // Both filters use IgnoreCase; for example, an include of "door" with an
                    // exclude of "old" shows "Door_A.rfa" and hides "Door_old.rfa".
                    if (check_filter(f.Name) && check_minus_filter(f.Name)) families2upgrade.Add(f);
                }
            }

            // With every row filtered out there is nothing to upgrade.
            if (families2upgrade.Count < 1) upgrade_enabled = false;

            if (Directory.Exists(source_path) && Directory.Exists(destination_path))
            {
                // check if 'source_path' and 'destination_path' are full paths!
                if (Path.IsPathRooted(source_path) == false || Path.IsPathRooted(destination_path) == false)
                {
                    // Relative paths are refused, because the upgrade builds file paths by joining
                    // strings with "\\".
                    upgrade_enabled = false;
                }
            }
            else
            {
                upgrade_enabled = false;
            }

            // Only "UpgradeEnabled" is raised here; the bound view reads the other state when it
            // handles that name or on its own updates.
            RaisePropertyChanged("UpgradeEnabled");
        }



        /// <summary>
        /// Wraps the include pattern in a group and keeps the name if it matches anywhere in it; an
        /// empty or unparsable pattern keeps every name, for example "[" gives "([)", which fails
        /// IsValidRegex.
        /// </summary>
        private bool check_filter(string name)
        {
            // Thanks to the parentheses, the pattern passed to IsValidRegex is never empty, so the
            // Length check is what detects an empty filter.
            string checkpattern = "(" + regexfilter + ")";

            if (IsValidRegex(checkpattern) && regexfilter.Length > 0)
            {
                var r = new Regex(checkpattern, RegexOptions.IgnoreCase);
                if (r.Match(name).Success) return true;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Mirror image of check_filter: a match anywhere in the name removes the row, and an empty
        /// or unparsable pattern removes nothing.
        /// </summary>
        private bool check_minus_filter(string name)
        {
            string checkpattern = "(" + regexminusfilter + ")";

            if (IsValidRegex(checkpattern) && regexminusfilter.Length > 0)
            {
                var r = new Regex(checkpattern, RegexOptions.IgnoreCase);
                if (r.Match(name).Success) return false;
                return true;
            }
            return true;
        }

        /// <summary>
        /// Checks whether any open family document has a Title equal to the file's base name; for
        /// "C:\\A\\Chair.rfa" that is "Chair". Only names are compared, so a same-named family from
        /// another folder also counts.
        /// </summary>
        public bool open_in_background(string family_file)
        {
            DocumentSet open_docs = uiapp.Application.Documents;
            var in_background = false;
            // The loop variable hides the doc field inside this loop.
            foreach (Document doc in open_docs)
            {
                if (doc.IsFamilyDocument)
                    if (doc.Title == System.IO.Path.GetFileNameWithoutExtension(family_file))
                    {
                        in_background = true;
                        break;
                    }
            }

            return in_background;
        }

        /// <summary>
        /// Copies the persisted fields back into Settings, saves them and then asks the view to
        /// close; the regex filters and reverse_3d_view are not persisted.
        /// </summary>
        public void button_close()
        {
            // save settings
            Settings.Default.source_path = source_path;
            Settings.Default.destination_path = destination_path;
            Settings.Default.recursive = recursive;

            Settings.Default.purge_unused = purge_unused;
            Settings.Default.selected_preview_index = selected_preview_index;
            Settings.Default.selected_3dview_index = selected_3dview_index;
            Settings.Default.export_preview_image = export_preview_image;
            Settings.Default.selected_graphics_index = selected_graphics_index;

            Settings.Default.Save();

            //Close the dialog
            OnRequestClose(this, new EventArgs());
        }

        /// <summary>
        /// Opens the folder browser at the destination folder if it exists, otherwise at the source
        /// folder; after OK it stores the new source, notifies the view and rescans.
        /// </summary>
        public void button_select_source()
        {
            using (FolderBrowserDialog source_folder =
                new FolderBrowserDialog())
            {
                if (Directory.Exists(destination_path))
                    source_folder.SelectedPath = destination_path;
                else if (Directory.Exists(source_path))
                    source_folder.SelectedPath = source_path;
                if (source_folder.ShowDialog() ==
                   DialogResult.OK)
                {
                    source_path = source_folder.SelectedPath;
                    RaisePropertyChanged("SourcePath");

                    fill_all_families();
                }
            }
        }

        /// <summary>
        /// Opens the folder browser for the destination; after OK it stores the path, notifies the
        /// view and rescans, so the destination release and status columns are recomputed.
        /// </summary>
        public void button_select_destination()
        {
            using (FolderBrowserDialog destination_folder =
                new FolderBrowserDialog())
            {
                // Starts at the source folder only when destination_path equals this exact text;
                // otherwise it starts at the current destination.
                if (Directory.Exists(source_path)
                    && destination_path == "< not selected >")
                    destination_folder.SelectedPath = source_path;
                else
                    destination_folder.SelectedPath = destination_path;

                // Overrides the choice above: a destination that doesn't exist, such as the
                // constructor's placeholder, always starts the browser at the source folder.
                if (!Directory.Exists(destination_path))
                    destination_folder.SelectedPath = source_path;

                if (destination_folder.ShowDialog() ==
                   DialogResult.OK)
                {
                    destination_path = destination_folder.SelectedPath;
                    RaisePropertyChanged("DestinationPath");

                    fill_all_families();
                }
            }
        }

        /// <summary>
        /// Runs only when both folders exist and at least one visible row is both selected and
        /// selectable. Each such family is opened, prepared according to selected_preview_index,
        /// saved to the destination, and closed again.
        /// </summary>
        public void button_upgrade()
        {
            if (Directory.Exists(source_path) && Directory.Exists(destination_path) &&
                families2upgrade.Where(f => f.Selected == true && f.Selectable == true).Count() > 0)
            {
                // remember the placeholder in ActiveView of uidoc and turn that into the active-element after all the work is done
                List<Autodesk.Revit.DB.Element> active_view_elements = (new FilteredElementCollector(doc, uidoc.ActiveGraphicalView.Id)).ToList();
                // The first element with a category in the starting document's active view;
                // showing it later switches Revit back to that document and view. It stays null
                // when no such element exists.
                Element show_me = null;
                foreach (Autodesk.Revit.DB.Element element in active_view_elements)
                {
                    if (element.Category != null)
                    {
                        show_me = element;
                        break;
                    }
                }


                // keep a list of selected families
                List<string> selected_families = new List<string>();
                // Only rows that are visible through the filters are processed, because the loop
                // reads families2upgrade rather than all_families.
                foreach (Family2Upgrade s in
                    families2upgrade.Where(f => f.Selected == true && f.Selectable == true))
                {
                    string source = s.Path;

                    // New options for each family; PreviewViewId is set on them only by the
                    // preview branches below.
                    SaveAsOptions save_options = new SaveAsOptions();
                    save_options.MaximumBackups = 1;
                    save_options.Compact = true;
                    // Overwriting lets an existing family at the destination be replaced.
                    // MaximumBackups 1 can still leave a numbered backup, which the cleanup after
                    // the loop deletes.
                    save_options.OverwriteExistingFile = true;

                    var open_options = new OpenOptions();
                    // Each family is audited while it opens.
                    open_options.Audit = true;


                    ModelPath modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(source);
                    // The family becomes the active document, so its views can be activated and
                    // shown by close_other_open.
                    UIDocument familyDocument = uiapp.OpenAndActivateDocument(modelPath, open_options, false);
                    Document fam_doc = familyDocument.Document;



                    // Mode 0 leaves the preview untouched and only purges.
                    if (selected_preview_index == 0)
                    {
                        if (purge_enabled == true && purge_unused == true)
                            purge_unused_elements(fam_doc);
                    }

                    // version 7: option to set a preview-view to 3d view
                    else if (selected_preview_index == 1)
                    {
                        // set up a 3d-preview to become the preview image of each family
                        View3D v3d = null;
                        // The view lookup, creation and setup share one transaction, which is
                        // committed before purging because purge_unused_elements starts a
                        // transaction of its own.
                        using (Transaction t = new Transaction(fam_doc, "Create View"))
                        {
                            t.Start();

                            // Looks for the preview view by its exact name among the 3D views that
                            // aren't templates or types.
                            IList<Element> existing_3d_views = new FilteredElementCollector(fam_doc)
                                .OfCategory(BuiltInCategory.OST_Views)
                                .OfClass(typeof(View3D))
                                .WhereElementIsNotElementType()
                                .Where(x => x.Name == "NVFamilyPreview")
                                .ToList();

                            // Zero matches, and also two or more, lead to creating a new view;
                            // only exactly one match is reused.
                            if (existing_3d_views.Count != 1)
                            {
                                // Takes the first 3D view family type; when none exists, no view
                                // is created and the preview stays unset.
                                ViewFamilyType vftype = new FilteredElementCollector(fam_doc)
                                    .OfClass(typeof(ViewFamilyType))
                                    .Cast<ViewFamilyType>()
                                    .FirstOrDefault(vft => vft.ViewFamily == ViewFamily.ThreeDimensional);

                                if (vftype != null)
                                {
                                    try
                                    {
                                        v3d = View3D.CreateIsometric(fam_doc, vftype.Id);
                                        v3d.Name = "NVFamilyPreview";
                                        set_3d_view(v3d, fam_doc);
                                        save_options.PreviewViewId = v3d.Id;
                                    }
                                    catch
                                    {
                                        // If creating, naming or orienting the view fails, the
                                        // active view just gets its line categories hidden. v3d
                                        // stays set if only the naming or set_3d_view failed, but
                                        // PreviewViewId is not assigned.
                                        var view = fam_doc.ActiveView;
                                        view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_ProjectionLines), true);
                                        view.SetCategoryHidden(new ElementId(BuiltInCategory.OST_SketchLines), true);
                                    }
                                }
                            }
                            else
                            {
                                // A single existing preview view is reconfigured, so the current
                                // orientation and style settings replace the ones it was saved
                                // with.
                                v3d = existing_3d_views.First() as View3D;

                                // 2023-12-14: bugfix: re-declare an existing 3d-view with respect to the GUI-settings
                                set_3d_view(v3d, fam_doc);
                                save_options.PreviewViewId = v3d.Id;
                            }

                            t.Commit();
                        }

                        // Purging runs after the commit, outside the view transaction.
                        if (purge_enabled == true && purge_unused == true)
                            purge_unused_elements(fam_doc);

                        // Makes the preview view the only open view of the family before saving.
                        if (v3d != null)
                            close_other_open(familyDocument, v3d);
                    }

                    else if (selected_preview_index == 2)
                    {
                        // use the floor plan as the preview
                        ViewPlan plan = null;
                        // Every plan view in the family that isn't a template or type.
                        IList<Element> existing_plans = new FilteredElementCollector(fam_doc)
                                .OfCategory(BuiltInCategory.OST_Views)
                                .OfClass(typeof(ViewPlan))
                                .WhereElementIsNotElementType()
                                .ToList();
                        if (existing_plans.Count > 0)
                        {
                            // Every floor plan overwrites the earlier match, so the last one in
                            // collector order becomes the preview.
                            foreach (ViewPlan view_plan in existing_plans)
                            {
                                ViewType viewtype = view_plan.ViewType;
                                if (viewtype.Equals(ViewType.FloorPlan))
                                {
                                    plan = view_plan;
                                    save_options.PreviewViewId = plan.Id;
                                }
                            }

                            // a family with only ceiling plans keeps its preview unset
                            if (plan != null)
                            using (Transaction t = new Transaction(fam_doc, "Setup View"))
                            {
                                t.Start();

                                // Hides projection and sketch lines in the preview plan.
                                plan.SetCategoryHidden(
                                   new ElementId(BuiltInCategory.OST_ProjectionLines), true);
                                plan.SetCategoryHidden(
                                    new ElementId(BuiltInCategory.OST_SketchLines), true);

                                // set the scale of the view to 1:10
                                if (plan.HasDetailLevel())
                                {
                                    // Scale 10 means 1:10.
                                    plan.Scale = 10;

                                    plan.DetailLevel = ViewDetailLevel.Fine;

                                    // set the default visual style
                                    plan.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE_IOS).Set(4);
                                }

                                // Committed before the purge, which needs its own transaction.
                                t.Commit();
                            }

                            // Sits inside the Count > 0 check, so a family with no plan views at
                            // all is not purged in this mode.
                            if (purge_enabled == true && purge_unused == true)
                                purge_unused_elements(fam_doc);
                        }

                        // When no floor plan was found, the family's views are left as they are.
                        if (plan != null)
                            close_other_open(familyDocument, plan);
                    }

                    // 2024-03-21: saving the target file now:
                    string source_dir = System.IO.Path.GetDirectoryName(source);
                    // A .txt file with the family's base name next to the source, for example
                    // Chair.txt for Chair.rfa, is copied to the destination and overwrites any
                    // file already there.
                    string family_name = System.IO.Path.GetFileNameWithoutExtension(source);
                    string txtfile = source_dir + "\\" + family_name + ".txt";
                    if (File.Exists(txtfile))
                    {
                        string target_txt = destination_path + "\\" + family_name + ".txt";
                        File.Copy(txtfile, target_txt, true);
                    }

                    // The final target is the destination folder plus the source file name.
                    var main_mp = ModelPathUtils.ConvertUserVisiblePathToModelPath(destination_path + "\\" + System.IO.Path.GetFileName(source));
                    // The temp copy sits in a "temp" subfolder of the destination; export_preview
                    // reads the preview image from this file.
                    string temp_target = destination_path + "\\" + "temp" + "\\" + System.IO.Path.GetFileName(source);
                    var temp_mp = ModelPathUtils.ConvertUserVisiblePathToModelPath(temp_target);
                    // The temp folder is created on demand for each family and removed after the
                    // loop once it holds no .rfa files.
                    if (Directory.Exists(destination_path + "\\" + "temp" + "\\") == false)
                        Directory.CreateDirectory(destination_path + "\\" + "temp" + "\\");

                    // save the family to the desired folder
                    fam_doc.SaveAs(temp_mp, save_options);
                    // The second save writes the real target; the earlier save produced the temp
                    // file that the image export reads.
                    fam_doc.SaveAs(main_mp, save_options);

                    // When enabled, the PNG is built from the temp copy and also embedded in the
                    // open family, which is why the family is saved to the target a second time
                    // below.
                    if (export_preview_image == true)
                    {
                        string temp_image_folder = destination_path + "\\" + "images" + "\\";
                        if (Directory.Exists(temp_image_folder) == false)
                            Directory.CreateDirectory(temp_image_folder);
                        // The image base name keeps the extension, so Chair.rfa is written to
                        // images\\Chair.rfa.png.
                        temp_image_folder = temp_image_folder + Path.GetFileName(source);

                        // export the preview image first (has to be called before saving the family, if a temp file is used here since Revit can't export
                        // the image if a view can't be displayed in the GUI)...
                        export_preview(temp_target, temp_image_folder);

                        // ...and add the png in the temp folder to the family in the destination folder
                        add_image_to_family(temp_image_folder, fam_doc);
                    }


                    // Runs whether or not an image was added, so the target always reflects the
                    // final state of the document.
                    fam_doc.SaveAs(main_mp, save_options);

                    // Only the temp copy itself is deleted here; backups next to it are removed in
                    // the cleanup after the loop.
                    File.Delete(temp_target);

                    // Switches the focus back to the starting document, so the family isn't the
                    // active document when try2close attempts to close it.
                    if (show_me != null)
                        uidoc.ShowElements(show_me);
                    // Closes the open family documents that have no open transaction, discarding
                    // their unsaved changes.
                    try2close();
                }

                // After all families are done, numbered backup files are deleted from the
                // destination and from its temp folder.
                string[] backup_orphans = null;
                // #17: cleanup folder after upgrading is done:
                backup_orphans = Directory.GetFiles(destination_path + "\\", "*.rfa");
                // Every name matching is_backup_rfa is deleted, for example Chair.0001.rfa; a
                // destination family whose name ends in four digits before .rfa is deleted too.
                foreach (string backup in backup_orphans)
                {
                    if (is_backup_rfa(backup))
                        File.Delete(backup);
                }
                // also clear the temp-folder;
                backup_orphans = Directory.GetFiles(destination_path + "\\" + "temp" + "\\", "*.rfa");
                foreach (string backup in backup_orphans)
                {
                    if (is_backup_rfa(backup))
                        File.Delete(backup);
                }
                // The non-recursive Directory.Delete runs only when the temp folder holds no .rfa
                // files.
                if (Directory.GetFiles(destination_path + "\\" + "temp" + "\\", "*.rfa").Count() == 0)
                    // delete temp dir here
                    Directory.Delete(destination_path + "\\" + "temp" + "\\");


                // get the dummy-placeholder to be the active view
                get_the_dummy(show_me);

                // The rescan refreshes the destination releases and status icons after the
                // upgrade.
                fill_all_families();
            }
        }

        /// <summary>
        /// Opens "YARFU_dummy &lt;release&gt;.rfa" from the add-in's folder, for example
        /// "YARFU_dummy 2024.rfa" under Revit 2024, then switches back to show_me and closes the
        /// family documents that are idle in the background.
        /// </summary>
        private void get_the_dummy(Element show_me)
        {
            // The add-in folder is found from the location of the assembly that holds
            // YARFUApplicationRibbon.
            string path = Path.GetDirectoryName(typeof(YARFUApplicationRibbon).Assembly.Location);

            ModelPath dummy_mp = ModelPathUtils.ConvertUserVisiblePathToModelPath(System.IO.Path.Combine(path, "YARFU_dummy " + doc.Application.VersionNumber + ".rfa"));

            var open_options = new OpenOptions();

            // Opening the dummy family makes it the active document, so the upgraded families are
            // no longer active when try2close runs.
            uiapp.OpenAndActivateDocument(dummy_mp, open_options, false);


            // select the 'show me' helper element in GUI
            if (show_me != null) uidoc.ShowElements(show_me);

            // try to close all family-documents open in the background
            try2close();
        }

        /// <summary>
        /// Gets a bitmap for the saved temp family from PreviewImageCreator and writes it to
        /// image_path + ".png"; the using blocks dispose both the bitmap and the file stream.
        /// </summary>
        private void export_preview(string temp_family_path, string image_path)
        {
            var pic_creator = new PreviewImageCreator();
            using (System.Drawing.Bitmap bitmap = pic_creator.GetCreatedPreviewImageBitmap(temp_family_path))
            {
                string image_name = image_path + ".png";
                using (FileStream image_file = File.Create(image_name))
                    bitmap.Save(image_file, ImageFormat.Png);
            }
        }

        /// <summary>
        /// Imports the PNG as an image type in the open family and assigns it to the family
        /// thumbnail parameter, all in one transaction. The path rule (image path + ".png") must
        /// match what export_preview wrote.
        /// </summary>
        private void add_image_to_family(string imagepath, Document fam_doc)
        {
            using (Transaction t = new Transaction(fam_doc))
            {
                t.Start("Update Type Image");


                var family_manager = fam_doc.FamilyManager;

                // A family with no current type gets one named after the document title, so the
                // parameter Set below has a type to write to.
                if (family_manager.CurrentType == null)
                {
                    family_manager.NewType(fam_doc.Title);
                }

                string path = imagepath + ".png";
                // #6: apply image to family
                FamilyParameter image_param = family_manager.get_Parameter(BuiltInParameter.FAMILY_THUMBNAIL);
                // The PNG is imported from disk into the family as a new image type, and its Id
                // becomes the thumbnail value.
                var image_id = ImageType.Create(fam_doc, new ImageTypeOptions(path, false, ImageTypeSource.Import)).Id;
                family_manager.Set(image_param, image_id);
                t.Commit();
            }
        }


        /// <summary>
        /// Deletes unused elements in one transaction; the caller must not have a transaction open
        /// on the same document.
        /// </summary>
        void purge_unused_elements(Document fam_doc)
        {
            using (Transaction t = new Transaction(fam_doc, "Purge unused"))
            {
                t.Start();
                // Deleting an element can leave others unused, so the purge repeats until nothing
                // unused is left.
                ICollection<ElementId> unused = fam_doc.GetUnusedElements(new HashSet<ElementId>());
                // The loop ends only when GetUnusedElements returns an empty set; an empty
                // exclusion set means no element is shielded from the purge.
                while (unused.Count > 0)
                {
                    fam_doc.Delete(unused);
                    unused = fam_doc.GetUnusedElements(new HashSet<ElementId>());
                }
                t.Commit();
            }
        }

        /// <summary>
        /// Matches names ending in a dot, four digits and ".rfa": "Chair.0001.rfa" and
        /// "Table.2024.rfa" match, while "Chair.rfa" and "Chair.01.rfa" do not. The check is
        /// case-sensitive on ".rfa".
        /// </summary>
        private bool is_backup_rfa(string family_file)
        {
            string filename = Path.GetFileName(family_file);

            // check if the file name ends with .dddd.rfa where d is a number
            string pattern = @"(\.)\d{4}(\.rfa)$";
            if (System.Text.RegularExpressions.Regex.IsMatch(filename, pattern)) return true;
            else return false;
        }

        /// <summary>
        /// Sets up the preview view: it picks the orientation vectors from selected_3dview_index,
        /// hides line, wall, roof and ceiling categories plus reference elements, and applies the
        /// scale, detail level, graphics style and smooth edges. The orientation is saved at the
        /// end.
        /// </summary>
        private void set_3d_view(View3D view, Document fam_doc)
        {
            // Index 0 orientation, used unless a later branch replaces it.
            XYZ viewDirection = new XYZ(2.19370872330882, -2.19370872330882, 3.64548037685212); //standard right hand bottom-left corner, down view
            XYZ upDirection = new XYZ(0.408248290463863, -0.408248290463863, 0.816496580927726);
            XYZ right_direction = new XYZ(0.577350269189626, -0.577350269189626, -0.577350269189626);

            if (selected_3dview_index == 1)
            {
                // right-down front view
                viewDirection = new XYZ(-0.00328081000312719, -1.82994337538745, 1.34319198131561);
                upDirection = new XYZ(0, 0, 1);
                right_direction = new XYZ(0, 1, 0);
            }

            if (selected_3dview_index == 2)
            {
                // right-down back view
                viewDirection = new XYZ(2, 3.66387101881978, 3.0); //right hand rear view
                upDirection = new XYZ(0, 0, 1);
                right_direction = new XYZ(0, -1, 0);
            }

            if (selected_3dview_index == 3)
            {
                viewDirection = new XYZ(0.00000000, 0.00000000, 3.1731353470274); //top-view
                upDirection = new XYZ(0, 1, 0);
                right_direction = new XYZ(0, 0, -1);
            }

            if (selected_3dview_index == 4)
            {
                viewDirection = new XYZ(0.00000000, -0.114122928676912, -0.779306283454695); //bottom-view
                upDirection = new XYZ(0, -1, 0);
                right_direction = new XYZ(0, 0, 1);
            }

            // The reverse orientation applies only with index 0; for the other indexes
            // reverse_3d_view has no effect.
            if (reverse_3d_view == true && selected_3dview_index == 0)
            {
                viewDirection = new XYZ(1.19241205080117, -1.97963651210536, 2.50474800880641);
                upDirection = new XYZ(-0.408248290463863, 0.408248290463863, 0.816496580927726);
                right_direction = new XYZ(-0.577350269189626, 0.577350269189626, -0.577350269189626);
            }



            // Each category is hidden in its own try, so a failure for one category doesn't
            // prevent hiding the others.
            try
            {
                view.SetCategoryHidden(get_bcat_id(BuiltInCategory.OST_ProjectionLines, fam_doc), true);
            }
            catch
            { }
            try
            {
                view.SetCategoryHidden(get_bcat_id(BuiltInCategory.OST_SketchLines, fam_doc), true);
            }
            catch
            { }

            try
            {
                view.SetCategoryHidden(get_bcat_id(BuiltInCategory.OST_Walls, fam_doc), true);
            }
            catch
            { }
            try
            {
                view.SetCategoryHidden(get_bcat_id(BuiltInCategory.OST_Roofs, fam_doc), true);
            }
            catch
            { }
            try
            {
                view.SetCategoryHidden(get_bcat_id(BuiltInCategory.OST_Ceilings, fam_doc), true);
            }
            catch
            { }

            // hide all reference planes
            ICollection<ElementId> elements_to_hide =
                new List<ElementId>();
            // Elements of these two categories that appear in this view are gathered and hidden
            // together.
            foreach (ElementId eid in getElement_ids_in_view(BuiltInCategory.OST_CLines, fam_doc, view))
            {
                elements_to_hide.Add(eid);
            }
            foreach (ElementId eid in getElement_ids_in_view(BuiltInCategory.OST_CEdgeLines, fam_doc, view))
            {
                elements_to_hide.Add(eid);
            }
            // The hide is temporary, not a permanent visibility change of the view.
            view.HideElementsTemporary(elements_to_hide);

            // The orientation is applied after the hiding and before the view settings.
            view.SetOrientation(new ViewOrientation3D(viewDirection, upDirection, right_direction));

            // Scale 5 means 1:5.
            view.Scale = 5;
            view.DetailLevel = ViewDetailLevel.Fine;
            // Index 0 writes 1, index 1 writes 2, and so on.
            view.get_Parameter(BuiltInParameter.MODEL_GRAPHICS_STYLE_IOS).Set(selected_graphics_index + 1);
            // 2024-03-28: smooth edges in 3d-view is default instead of standard visual style
            var displayStyle = view.GetViewDisplayModel();
            displayStyle.SmoothEdges = true;
            view.SetViewDisplayModel(displayStyle);

            // Stores the current orientation as the view's saved orientation.
            view.SaveOrientation();
        }



        /// <summary>
        /// Ids of the non-type elements of one category that a collector scoped to this view
        /// returns; the list is empty when there are none.
        /// </summary>
        private IList<ElementId> getElement_ids_in_view(BuiltInCategory kategori, Document document, Autodesk.Revit.DB.View view)
        {
            IList<ElementId> ids = new List<ElementId>();

            ElementCategoryFilter filterClass =
                new ElementCategoryFilter(kategori);

            FilteredElementCollector col
              = new FilteredElementCollector(
                document, view.Id)
                .WherePasses(filterClass)
                .WhereElementIsNotElementType();

            foreach (Element e in col.ToElements())
            {
                ids.Add(e.Id);
            }

            return ids;
        }

        private ElementId get_bcat_id(BuiltInCategory cat, Document fam_doc)
        {
            // Looks up the category object in the family document and returns its Id.
            return fam_doc.Settings.Categories.get_Item(cat).Id;
        }

        /// <summary>
        /// Activates the given view first so that it stays open, then closes every other open view
        /// of that document; with one or no open view nothing is closed.
        /// </summary>
        private void close_other_open(UIDocument ui_document, Autodesk.Revit.DB.View view)
        {
            ui_document.ActiveView = view;
            ICollection<Autodesk.Revit.UI.UIView> uiViews = ui_document.GetOpenUIViews();
            if (uiViews.Count > 1)
            {
                foreach (Autodesk.Revit.UI.UIView uiV in uiViews)
                {
                    if (uiV.ViewId != view.Id)
                        uiV.Close();
                }
            }
        }

        /// <summary>
        /// Tries to close each open family document that is not modifiable, without saving; a
        /// document that refuses to close is skipped silently.
        /// </summary>
        private void try2close()
        {
            var open_docs = uiapp.Application.Documents;
            foreach (Document d in open_docs)
            {
                // The non-short-circuit & evaluates both conditions, but the result matches &&.
                if (d.IsFamilyDocument & d.IsModifiable == false)
                {
                    try
                    {
                        d.Close(false); //local Variante
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns false for a null, empty or whitespace pattern, or for one that throws
        /// ArgumentException when matched against an empty string. For example, "(abc)" is valid
        /// and "([)" is not.
        /// </summary>
        private static bool IsValidRegex(string pattern)
        {
            if (string.IsNullOrWhiteSpace(pattern)) return false;

            try
            {
                Regex.Match("", pattern);
            }
            catch (ArgumentException)
            {
                return false;
            }

            return true;
        }
    }
}
