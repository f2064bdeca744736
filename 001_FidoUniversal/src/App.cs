/*
 * Makes the hybrid web page the app's main page and supplies a two-page file browser.
 * FileExplorerList shows a fixed three-entry root, steps into a directory when one is selected,
 * and otherwise pushes a FileExplorerContent page whose BindingContext is the chosen AFile.
 * FileExplorerContent reads that AFile into its editor or deletes it, each from a Task.Run worker
 * so file access stays off the UI thread. The list page's currentRoot field decides what back and
 * delete act on: null means the fixed root is showing.
 */
using TorneLor.io;
using FidoUniversal.core;
using FidoUniversal.db;
using FidoUniversal.jsLayer;
using GalviNia.io;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FidoUniversal
{
    public class App : Application
    {
        public App()
        {
            // HybridPage is built once per App here, so its web view wiring runs when the app is
            // created.
            this.MainPage = new HybridPage();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }


    public partial class FileExplorerContent : ContentPage
    {
        public FileExplorerContent()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        async void loadClicked(object sender, EventArgs e)
        {
            var data = await loadData();
            this.editorContent.Text = data;
            // Stretches the editor to the main page's height less 20 units so the loaded text
            // fills the screen.
            this.editorContent.HeightRequest = Application.Current.MainPage.Height - 20;
        }

        async void deleteClicked(object sender, EventArgs e)
        {
            bool response = await this.DisplayAlert(
               "Delete",
               "Are you sure to delete?",
               "Yes",
               "No");
            if (response == true)
            {
                // The cast needs BindingContext to be the AFile set by the list page; the page is
                // popped only when delete reports true, so a failed delete leaves the user on the
                // file.
                var output = await Task.Run(() => ((AFile)this.BindingContext).delete());
                if (output)
                    await Navigation.PopAsync();
            }
        }

        async void shareClicked(object sender, EventArgs e)
        {
            await Task.Run(() => {
                AFile selectedFile = (AFile)this.BindingContext;
                var dbpath = DependencyService.Get<ISQLiteDatabase>().getDBAbsolutePath();
                Plugin.ShareFile.CrossShareFile.Current.ShareLocalFile(dbpath);
            });
        }

        async Task<string> loadData()
        {
            var task = Task.Run(() =>
            {
                AFile selectedFile = (AFile)this.BindingContext;
                // Reads on a pool thread and returns whatever take() yields for the bound file;
                // because the task is awaited first, reading Result afterwards does not block.
                return FileSystem.Instance.get(selectedFile).take();
            });
            await task;
            return task.Result;
        }
    }

    public partial class FileExplorerList : ContentPage
    {
        /// <summary>
        /// Null while the fixed root list is shown; backClicked then does nothing and deleteClicked
        /// returns early.
        /// </summary>
        private AFile currentRoot = null;
        public string RootName { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<AFile> ListFiles { get; private set; }

        public FileExplorerList()
        {
            
            this.ListFiles = new System.Collections.ObjectModel.ObservableCollection<AFile>();
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            startRoot();
        }

        /// <summary>
        /// Resets to three fixed entries instead of listing a real directory; clearing the
        /// ObservableCollection first lets a bound list see the replacement.
        /// </summary>
        private void startRoot()
        {
            currentRoot = null;
            RootName = "Root";
            ListFiles.Clear();
            ListFiles.Add(new AFile("GalviNia"));
            ListFiles.Add(new AFile("Export"));
            ListFiles.Add(new AFile("Tratta.dir"));
        }

        private void changeFolder(AFile folder)
        {
            currentRoot = folder;
            RootName = currentRoot.Name;
            var files = currentRoot.listFiles();
            ListFiles.Clear();
            foreach (AFile file in files)
            {
                ListFiles.Add(file);
            }
        }

        /// <summary>
        /// A directory replaces the list contents in place without a navigation push, so only
        /// backClicked climbs out; a file opens on a new page.
        /// </summary>
        void listItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            AFile selectedFile = (AFile)e.SelectedItem;
            if (selectedFile.isDirectory())
                changeFolder(selectedFile);
            else
            {
                FileExplorerContent fileView = new FileExplorerContent();
                fileView.BindingContext = selectedFile;
                this.Navigation.PushAsync(fileView);
            }
        }

        void backClicked(object sender, EventArgs e)
        {
            if (currentRoot != null)
            {
                // A null parent means currentRoot was top level, so the view falls back to the
                // fixed root list.
                AFile parent = currentRoot.getParentFile();
                if (parent != null)
                    changeFolder(parent);
                else
                    startRoot();
            }
        }

        void rootClicked(object sender, EventArgs e)
        {
            startRoot();
        }

        /// <summary>
        /// The prompt counts the entries visible now, then currentRoot's children (not currentRoot
        /// itself) are deleted on a worker that is not awaited.
        /// </summary>
        async void deleteClicked(object sender, EventArgs e)
        {
            if (currentRoot == null)
                return;
            string content = "Are you sure to delete " + ListFiles.Count + " files?";
            bool response = await this.DisplayAlert(
               "Delete",
               content,
               "Yes",
               "No");
            if (response == true)
            {
                Task.Run(() => deleteFiles(currentRoot.listFiles()));
            }
        }

        /// <summary>
        /// Depth first: each directory's contents are deleted before the directory's own delete
        /// call; a null or empty array ends the recursion.
        /// </summary>
        private void deleteFiles(AFile[] files)
        {
            if (files != null && files.Length > 0)
            {
                foreach (AFile subfile in files)
                {
                    if (subfile.isDirectory())
                        deleteFiles(subfile.listFiles());
                    bool b = subfile.delete();
                }
            }
        }
    }
}
