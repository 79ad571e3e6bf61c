/*
 * Describes a page for navigation through a tag, a display name, a page Type, an optional string
 * payload and an optional parent. Builder fixes the tag, name and type in its constructor and
 * takes the payload and parent through chained With calls. Build copies these into an instance
 * whose only mutable member is PageName.
 */
using System;
using ElraBex.Interfaces;

namespace ElraBex.Models
{
    public class NavigablePageData : INavigablePageData
    {
        private string _pageName;
        public class Builder
        {
            public Type Type { get; }
            public string Payload { get; private set; }
            public string PageName { get; }
            public INavigablePageData ParentPageData { get; private set; }
            public string PageTag { get; }
            public Builder(string pageTag, string pageName, Type type)
            {
                PageTag = pageTag;
                Type = type;
                PageName = pageName;
            }

            public Builder WithPayload(string payload)
            {
                Payload = payload;
                return this;
            }

            public Builder WithParent(INavigablePageData parentPageData)
            {
                ParentPageData = parentPageData;
                return this;
            }

            public NavigablePageData Build()
            {
                return new NavigablePageData(this);
            }
        }
        
        /// <summary>
        /// Private, so instances can only come from Builder.Build; a Payload or parent that was
        /// never set stays null.
        /// </summary>
        private NavigablePageData(Builder builder)
        {
            PageTag = builder.PageTag;
            Type = builder.Type;
            Payload = builder.Payload;
            _pageName = builder.PageName;
            Parent = builder.ParentPageData;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PageDataUpdated;
        
        public Type Type { get; }
        public string Payload { get; }

        public string PageName
        {
            get { return _pageName;
            }
            // Setting an equal name does nothing, while a change raises PageDataUpdated with the
            // PageName property name. The value must not be null, because Equals is called on it.
            set { 
                if (value.Equals(_pageName)) return;
                _pageName = value;
                PageDataUpdated?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(PageName)));
            }
        }
        
        public INavigablePageData Parent { get; }
        public string PageTag { get; }
    }
}
