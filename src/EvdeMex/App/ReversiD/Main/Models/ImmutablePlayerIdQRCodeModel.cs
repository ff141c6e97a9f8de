/*
 * Reads a Base64 QR code string and an expiry time from JSON, and decodes the bytes once at
 * construction. Convert.FromBase64String throws FormatException on text that is not valid Base64.
 * A missing qr_code defaults to an empty string, which decodes to an empty array.
 */
using System;
using EvdeMex.App.ReversiD.Common.Models;

namespace EvdeMex.App.ReversiD.Main.Models {
    public class ImmutablePlayerIdQRCodeModel : AppModel, IPlayerIdQRCode {
        public ImmutablePlayerIdQRCodeModel(SimpleJSON.JSONNode node) {
            Parse(node);
        }

        // IQRCode


        public string QRCode {
            get; private set;
        }


        public double ExpireTime {
            get; private set;
        }


        public byte[] DecodeQRCodeBytes {
            get; private set;
        }


        /// <summary>
        /// The comparison is strict, so a nowTime equal to ExpireTime is not yet expired. A missing
        /// expire_time parses as 0, so any positive time counts as expired.
        /// </summary>
        public bool IsExpireTime(double nowTime) {
            return nowTime > ExpireTime;
        }

        private void Parse(SimpleJSON.JSONNode node) {
            this.QRCode = ParseJSONValue<string>(node, "qr_code", string.Empty);
            this.ExpireTime = ParseJSONValue(node, "expire_time", 0.0);
            this.DecodeQRCodeBytes = Convert.FromBase64String(this.QRCode);
        }
    }
}
