/*
 * Bindable model for one bug. It holds the incident's id, title and description, plus the selected
 * collection and project. Setters raise PropertyChanged so WPF bindings refresh. The string and
 * bool setters skip unchanged values, while the KeyValuePair setters always notify. The
 * constructor reads TFSSettings and calls TFSService.Initialize with the stored URL, so it throws
 * when no URL is configured.
 */
namespace ServiceManager.TFSIntegration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    /// <summary>
    /// Implements a simple (and hopefully) thread safe property notifier
    /// </summary>
    public class TFSBugData : INotifyPropertyChanged
    {
        private string description;
        public string ID {
            get
            {
                return id;
            }
            set
            {
                if (id == value)
                {
                    return;
                }
                id = value;
                NotifyPropertyChanged("ID");
            }
        }

        private string id;
        public string Title {
            get
            {
                return title;
            }
            set
            {
                if (title == value)
                {
                    return;
                }
                title = value;
                NotifyPropertyChanged("Title");
            }
        }

        private string title;
        public string Description {
            get
            {
                return description;
            }
            set
            {
                if (description == value)
                {
                    return;
                }
                description = value;
                NotifyPropertyChanged("Description");
            }
        }
        /// <summary>
        /// Holds the collection Guid and its display name. CollectionId exposes only the key.
        /// </summary>
        public KeyValuePair<Guid, string> CollectionValue {
            get
            {
                return collectionValue;
            }
            set
            {
                collectionValue = value;
                NotifyPropertyChanged("CollectionValue");
            }
        }

        private KeyValuePair<Guid, string> collectionValue;

        /// <summary>
        /// Projects are keyed by an int, and ProjectId exposes that key.
        /// </summary>
        public KeyValuePair<int, string> ProjectValue {
            get
            {
                return projectValue;
            }
            set
            {
                projectValue = value;
                NotifyPropertyChanged("ProjectValue");
            }
        }

        private KeyValuePair<int, string> projectValue;

        /// <summary>
        /// Until a collection is assigned, this returns Guid.Empty, and ProjectId returns 0.
        /// </summary>
        public Guid CollectionId {
            get
            {
                return collectionValue.Key;
            }
        }

        public int ProjectId {
            get
            {
                return projectValue.Key;
            }
        }

        private bool includeCommentLog;
        public bool IncludeCommentLog {
            get {
                return includeCommentLog;
            }
            set {
                if (includeCommentLog != value) {
                    includeCommentLog = value;
                    NotifyPropertyChanged("IncludeCommentLog");
                }
            }
        }

        public TFSBugData(string id, string title, string description)
        {
            // No handlers can be attached yet, so these assignments raise no events.
            this.ID = id;
            Title = title;
            Description = description;

            var settings = TFSSettings.Get();

            // An empty or null URL throws before TFSService is touched. ExecuteCommand catches
            // this and asks for the admin settings to be configured.
            if (string.IsNullOrEmpty(settings.TFSUrl))
            {
                throw new InvalidOperationException("The admin settings have not be configured");
            }

            TFSService.Initialize(settings.TFSUrl);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // Copying the delegate to a local avoids a null call if the last handler is removed
            // between the check and the invocation.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
