// Stand-in for Gma.QrCodeNet's ErrorCorrectionLevel (the QR library is not served on NuGet).
namespace Gma.QrCodeNet.Encoding
{
    public enum ErrorCorrectionLevel
    {
        L,
        M,
        Q,
        H
    }
}
