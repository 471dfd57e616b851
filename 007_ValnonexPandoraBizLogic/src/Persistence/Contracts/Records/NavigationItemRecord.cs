/*
 * Maps a stored navigation item onto two fragments of the same object: its
 * PDRNavigationItemClassBase row and its PDRControllerClass row with the controller settings. Both
 * are fetched from the adapter on each access, so both properties are null when the record has no
 * adapter. Each fragment property reads or writes one column through the inherited Get and Set.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class NavigationItemRecord : PandoraRecord
    {
        public NavigationItemFragment NavigationItemFragment => Adapter?.GetFragment<NavigationItemFragment>();
        /// <summary>
        /// Read from the same adapter as NavigationItemFragment, so both fragments describe one
        /// stored object.
        /// </summary>
        public ControllerFragment ControllerFragment => Adapter?.GetFragment<ControllerFragment>();
    }

    /// <summary>Row of class PDRNavigationItemClassBase.</summary>
    public class NavigationItemFragment : PandoraFragment
    {
        public NavigationItemFragment() : base("PDRNavigationItemClassBase")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        public string Title
        {
            get => Get<string>("Title");
            set => Set("Title", value);
        }

        /// <summary>
        /// Parent, Structure and Owner are plain Guids while Application and Widget are nullable.
        /// Where Get falls back to default(T), the plain ones read as Guid.Empty and the nullable
        /// ones as null.
        /// </summary>
        public Guid Parent
        {
            get => Get<Guid>("Parent");
            set => Set("Parent", value);
        }

        public Guid? Application
        {
            get => Get<Guid?>("Application");
            set => Set("Application", value);
        }

        public Guid? Widget
        {
            get => Get<Guid?>("Widget");
            set => Set("Widget", value);
        }

        public Guid Structure
        {
            get => Get<Guid>("Structure");
            set => Set("Structure", value);
        }

        public string ImplementationType
        {
            get => Get<string>("ImplementationType");
            set => Set("ImplementationType", value);
        }

        public string Url
        {
            get => Get<string>("Url");
            set => Set("Url", value);
        }

        /// <summary>
        /// Nullable, so where Get falls back to default(T) this reads as null, not 0, and an unset
        /// position can be told apart from position 0.
        /// </summary>
        public int? Position
        {
            get => Get<int?>("Position");
            set => Set("Position", value);
        }

        public string VisibilityCondition
        {
            get => Get<string>("VisibilityCondition");
            set => Set("VisibilityCondition", value);
        }

        public string Icon
        {
            get => Get<string>("Icon");
            set => Set("Icon", value);
        }

        public Guid Owner
        {
            get => Get<Guid>("Owner");
            set => Set("Owner", value);
        }
    }

    /// <summary>Row of class PDRControllerClass.</summary>
    public class ControllerFragment : PandoraFragment
    {
        public ControllerFragment() : base("PDRControllerClass")
        {
        }

        public string Controller
        {
            get => Get<string>("Controller");
            set => Set("Controller", value);
        }

        public string ControllerAs
        {
            get => Get<string>("ControllerAs");
            set => Set("ControllerAs", value);
        }

        public string ControllerUrl
        {
            get => Get<string>("ControllerUrl");
            set => Set("ControllerUrl", value);
        }
    }
}
