/*
 * Binds videos to item views in a RecyclerView and reports taps as the tapped Video. Each view
 * holder remembers the position it was last bound to and raises OnItemClick with it. The adapter
 * maps that position back to its current list and invokes OnVideoClick. SetItems replaces the
 * whole list and redraws every row.
 */
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using ZalneNex.Shared.Models;

namespace ZalneNex.Droid.Source.UI.Videos.List.Views
{
    public class VideoListAdapter : RecyclerView.Adapter
    {
        public delegate void VideoClickDelegate(Video video);

        public VideoClickDelegate OnVideoClick { get; set; }

        private List<Video> videos = new List<Video>();


        public override int ItemCount{ get { return videos.Count; } }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var item = videos[position];
            VideoViewHolder vh = (VideoViewHolder)holder;

            // Holders are recycled and bound many times, so the handler is removed before it is
            // added again to keep it attached once.
            vh.OnItemClick -= OnItemClicked;
            vh.OnItemClick += OnItemClicked;
            // Stored at bind time and read on click; it indexes whatever list the adapter holds at
            // that moment.
            vh.Position = position;
            // The title, subtitle and duration views may be absent from the item layout, so each
            // is set only when found. The subtitle shows the brand.
            if (vh.Subtitle != null)
            {
                vh.Subtitle.Text = item.Brand;
            }
            if (vh.Title != null)
            {
                vh.Title.Text = item.Title;
            }
            if (vh.Duration != null)
            {
                vh.Duration.Text = item.Duration;
            }
            // Picasso loads the preview image asynchronously into the holder's image view.
            Square.Picasso.Picasso.With(holder.ItemView.Context).Load(item.GetImageUrl("preview")).Into(vh.Image);

        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Every row uses the grid item layout, whatever the view type or the layout manager
            // the fragment chose.
            View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.view_video_item_grid, parent, false);
            return new VideoViewHolder(itemView);
        }

        public void SetItems(List<Video> items)
        {
            // Keeps the caller's list reference rather than a copy, so later changes to that list
            // show up on the next bind.
            videos = items;
            NotifyDataSetChanged();
        }

        void OnItemClicked(int pos)
        {
            OnVideoClick?.Invoke(this.videos[pos]);
        }

        protected class VideoViewHolder : RecyclerView.ViewHolder
        {
            public delegate void OnItemClickDelegate(int position);
            public OnItemClickDelegate OnItemClick;
            public int Position;
            public TextView Title, Subtitle, Duration;
            public ImageView Image;

            public VideoViewHolder(View itemView) : base(itemView)
            {
                Title = itemView.FindViewById<TextView>(Resource.Id.viewVideoItemTitle);
                Subtitle = itemView.FindViewById<TextView>(Resource.Id.viewVideoItemSubtitle);
                Duration = itemView.FindViewById<TextView>(Resource.Id.viewVideoItemDuration);
                Image = itemView.FindViewById<ImageView>(Resource.Id.viewVideoItemImageView);
                // The click handler is added once per holder here; later binds change only
                // Position and OnItemClick.
                this.ItemView.Click += ItemView_Click;
            }

            void ItemView_Click(object sender, EventArgs e)
            {
                OnItemClick?.Invoke(Position);
            }

        }
    }
}
