// Stand-in for ZXing.Net.Mobile's scanning options: builds the real ZXing.Net MultiFormatReader from them.
using System.Collections.Generic;
using ZXing;

namespace ZXing.Mobile
{
	public partial class MobileBarcodeScanningOptions
	{
		public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
		public bool? TryHarder { get; set; }
		public bool? TryInverted { get; set; }
		public bool UseNativeScanning { get; set; }
		public int DelayBetweenAnalyzingFrames { get; set; } = 150;
		public int InitialDelayBeforeAnalyzingFrames { get; set; } = 300;
		public int DelayBetweenContinuousScans { get; set; } = 1000;

		public MultiFormatReader BuildMultiFormatReader()
		{
			var hints = new Dictionary<DecodeHintType, object>();
			if (TryHarder == true)
				hints[DecodeHintType.TRY_HARDER] = true;
			if (TryInverted == true)
				hints[DecodeHintType.ALSO_INVERTED] = true;
			if (PossibleFormats != null && PossibleFormats.Count > 0)
				hints[DecodeHintType.POSSIBLE_FORMATS] = new List<BarcodeFormat>(PossibleFormats);
			var reader = new MultiFormatReader();
			reader.Hints = hints;
			return reader;
		}
	}
}
