/*
 * Keeps a list of named view switches and relays each switch's property changes as a
 * PropertyChanged event named after that option. Subscriptions follow membership: added options
 * are hooked in OnCollectionChanged and removed ones are unhooked there. ClearItems unhooks every
 * option before the reset. All lookups compare OptionName exactly.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Aml.Editor.Plugin.XMLViewer.ViewModels
{
    /// <summary>
    /// Provides <see ref="ViewingOption"/> collection which could be used to toggle between modified views (by using converters).
    /// </summary>
    public class ViewingOptions : ObservableCollection<ViewingOption>, INotifyPropertyChanged
    {
        /// <summary>
        /// This field hides the base event, so only handlers attached here receive the per-option
        /// notices.
        /// </summary>
        public new PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The getter returns the state of the first match, or false for an unknown name. The
        /// setter updates every option with that name and ignores unknown names.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OptionState")]
        public bool this[string optionName]
        {
            get
            {
                for(var i = 0; i < Count; i++)
                {
                    if(this[i].OptionName == optionName)
                        return this[i].IsActive;
                }
                return false;
            }
            set
            {
                for(var i = 0; i < Count; ++i)
                {
                    if(this[i].OptionName == optionName)
                        this[i].IsActive = value;
                }
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnCollectionChanged(e);

            if(e.NewItems != null)
            {
                foreach(ViewingOption option in e.NewItems)
                    option.PropertyChanged += optionPropertyChanged;
            }

            if(e.OldItems != null)
            {
                foreach(ViewingOption option in e.OldItems)
                    option.PropertyChanged -= optionPropertyChanged;
            }
        }

        /// <summary>
        /// Clear raises a Reset that lists no old items, so the options are unsubscribed here.
        /// </summary>
        protected override void ClearItems()
        {
            foreach(var option in this)
                option.PropertyChanged -= optionPropertyChanged;
            base.ClearItems();
        }

        private void optionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var option = sender as ViewingOption;
            // Any property change raised by the option is forwarded under the option's name rather
            // than the property's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(option.OptionName));
        }

        public ViewingOption Option(string optionName)
        {
            for(var i = 0; i < Count; i++)
            {
                if(this[i].OptionName == optionName)
                    return this[i];
            }
            return null;
        }

        public void ToggleState(string optionName)
        {
            for(var i = 0; i < Count; i++)
            {
                if(this[i].OptionName == optionName)
                {
                    // Only the first option with this name is flipped, unlike the indexer setter,
                    // which sets every match.
                    this[i].IsActive = !this[i].IsActive;
                    return;
                }
            }
        }
    }
}
