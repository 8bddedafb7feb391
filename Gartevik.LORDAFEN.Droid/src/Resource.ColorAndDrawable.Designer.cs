#pragma warning disable 1591
// The resource ids the head project's code uses beside Resource.Xml.Designer.cs's: the resource
// compiler (aapt) that would generate them is not on this machine, so they are written here, in its
// numbering (0x7f, type, entry), for the files under Resources/.
namespace Gartevik.LORDAFEN.Droid {
	public partial class Resource {
		
		public partial class Color {
			
			// aapt resource value: 0x7f050000
			public const int primaryColor = 2131034112;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f070000
			public const int notification_logo = 2131165184;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
	}
}
#pragma warning restore 1591
