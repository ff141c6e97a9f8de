/*
 * Holds one banner's settings as plain settable properties; the class parses nothing itself, and
 * HasDuration is its only derived value.
 */
using SimpleJSON;

namespace EvdeMex.App.ReversiD.Main.Models {
	public class BannerModel : IBanner {
		public BannerModel() {
		}

		public int Index {
			get;
			set;
		}

		public string BannerUrl {
			get;
			set;
		}

		public BannerType Type {
			get;
			set;
		}

		public bool ButtonEnabled {
			get;
			set;
		}

		public double FromTime {
			get;
			set;
		}

		public double ToTime {
			get;
			set;
		}

		public bool HasDuration {
			// True only when ToTime is above zero; FromTime plays no part, so a banner whose
			// ToTime is 0 counts as having no duration.
			get {
                return ToTime > 0;
            }
		}

		public string Description {
			get;
			set;
		}

		public string WebUrl {
			get;
			set;
		}
	}
}
