#pragma warning disable 1591

namespace Gartevik.LORDAFEN.Droid {
	
	
	/// <summary>
	/// This provides access to the generated resources within this project. This is auto-generated, DO NOT MODIFY
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		static Resource() {
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
