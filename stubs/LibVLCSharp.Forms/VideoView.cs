// Stand-in for LibVLCSharp.Forms: the VideoView holds the player and tells when it gets one (no renderer draws it here).
using System;
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
    public class VideoView : View
    {
        public static readonly BindableProperty MediaPlayerProperty = BindableProperty.Create(nameof(MediaPlayer), typeof(MediaPlayer), typeof(VideoView), null,
            propertyChanged: (b, o, n) =>
            {
                if (n != null)
                    ((VideoView)b).MediaPlayerChanged?.Invoke(b, EventArgs.Empty);
            });

        public event EventHandler MediaPlayerChanged;

        public MediaPlayer MediaPlayer { get => (MediaPlayer)GetValue(MediaPlayerProperty); set => SetValue(MediaPlayerProperty, value); }
    }
}
