/*
 * STAND-IN for the native PaperPort .max-to-PDF converter library and its wrapper, which cannot be
 * had on this machine. It keeps the members the Converter calls and does a plain conversion of its
 * own: it reads the image data in the input file and writes a valid one-page PDF showing it, one
 * image pixel to one point. JPEG data is embedded as it is (DCTDecode); PNG data (8-bit grey or
 * RGB, not interlaced) is embedded as its compressed stream with the PNG predictor. Other data is
 * refused as unreadable. MRC compression, OCR and annotation copying are not done: those options
 * are taken and have no effect.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace mileto
{
    public static class ConvMax2PdfWrapper
    {
        /// <summary>
        /// The OCR languages in the order of the options list.
        /// </summary>
        public enum CONVMAX2PDF_OCRLANGUAGE
        {
            CONVMAX2PDF_OCRLANGUAGE_ENG,
            CONVMAX2PDF_OCRLANGUAGE_GER,
            CONVMAX2PDF_OCRLANGUAGE_FRE,
            CONVMAX2PDF_OCRLANGUAGE_DUT,
            CONVMAX2PDF_OCRLANGUAGE_NOR,
            CONVMAX2PDF_OCRLANGUAGE_SWE,
            CONVMAX2PDF_OCRLANGUAGE_FIN,
            CONVMAX2PDF_OCRLANGUAGE_DAN,
            CONVMAX2PDF_OCRLANGUAGE_ICE,
            CONVMAX2PDF_OCRLANGUAGE_BRA,
            CONVMAX2PDF_OCRLANGUAGE_POR,
            CONVMAX2PDF_OCRLANGUAGE_SPA,
            CONVMAX2PDF_OCRLANGUAGE_CAT,
            CONVMAX2PDF_OCRLANGUAGE_GAL,
            CONVMAX2PDF_OCRLANGUAGE_ITA,
            CONVMAX2PDF_OCRLANGUAGE_MAL,
            CONVMAX2PDF_OCRLANGUAGE_GRE,
            CONVMAX2PDF_OCRLANGUAGE_POL,
            CONVMAX2PDF_OCRLANGUAGE_CZH,
            CONVMAX2PDF_OCRLANGUAGE_SLK,
            CONVMAX2PDF_OCRLANGUAGE_HUN,
            CONVMAX2PDF_OCRLANGUAGE_SLN,
            CONVMAX2PDF_OCRLANGUAGE_CRO,
            CONVMAX2PDF_OCRLANGUAGE_ROM,
            CONVMAX2PDF_OCRLANGUAGE_ALB,
            CONVMAX2PDF_OCRLANGUAGE_TUR,
            CONVMAX2PDF_OCRLANGUAGE_EST,
            CONVMAX2PDF_OCRLANGUAGE_LAT,
            CONVMAX2PDF_OCRLANGUAGE_LIT,
            CONVMAX2PDF_OCRLANGUAGE_ESP,
            CONVMAX2PDF_OCRLANGUAGE_SRL,
            CONVMAX2PDF_OCRLANGUAGE_SRB,
            CONVMAX2PDF_OCRLANGUAGE_MAC,
            CONVMAX2PDF_OCRLANGUAGE_MOL,
            CONVMAX2PDF_OCRLANGUAGE_BUL,
            CONVMAX2PDF_OCRLANGUAGE_BEL,
            CONVMAX2PDF_OCRLANGUAGE_UKR,
            CONVMAX2PDF_OCRLANGUAGE_RUS,
            CONVMAX2PDF_OCRLANGUAGE_CHE,
            CONVMAX2PDF_OCRLANGUAGE_KAB,
            CONVMAX2PDF_OCRLANGUAGE_JPN,
            CONVMAX2PDF_OCRLANGUAGE_CHS,
            CONVMAX2PDF_OCRLANGUAGE_CHT,
            CONVMAX2PDF_OCRLANGUAGE_KRN
        }

        public enum CONVMAX2PDF_RESULT
        {
            CONVMAX2PDF_OK,
            CONVMAX2PDF_ERROR_FILENOTFOUND,
            CONVMAX2PDF_ERROR_UNREADABLE,
            CONVMAX2PDF_ERROR_WRITE,
            CONVMAX2PDF_ERROR_TIMEOUT
        }

        /// <summary>
        /// Writes sPdfFile from the image in sMaxFile. A conversion that takes longer than
        /// iTimeoutMilliseconds leaves no output and reports a time-out.
        /// </summary>
        public static CONVMAX2PDF_RESULT ConvertMaxToPdf(string sMaxFile, string sPdfFile, bool bUseMRC, bool bUseOCR, CONVMAX2PDF_OCRLANGUAGE OCRLanguage, bool bCopyAnnotations, int iAnnotationLocale, int iTimeoutMilliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            if (!File.Exists(sMaxFile))
                return CONVMAX2PDF_RESULT.CONVMAX2PDF_ERROR_FILENOTFOUND;
            byte[] data;
            try
            {
                data = File.ReadAllBytes(sMaxFile);
            }
            catch (Exception)
            {
                return CONVMAX2PDF_RESULT.CONVMAX2PDF_ERROR_UNREADABLE;
            }
            string sImageDictionary;
            int iWidth, iHeight;
            byte[] image = ReadJpeg(data, out sImageDictionary, out iWidth, out iHeight) ?? ReadPng(data, out sImageDictionary, out iWidth, out iHeight);
            if (image == null)
                return CONVMAX2PDF_RESULT.CONVMAX2PDF_ERROR_UNREADABLE;
            try
            {
                File.WriteAllBytes(sPdfFile, WritePdf(image, sImageDictionary, iWidth, iHeight));
            }
            catch (Exception)
            {
                return CONVMAX2PDF_RESULT.CONVMAX2PDF_ERROR_WRITE;
            }
            if (watch.ElapsedMilliseconds > iTimeoutMilliseconds)
            {
                File.Delete(sPdfFile);
                return CONVMAX2PDF_RESULT.CONVMAX2PDF_ERROR_TIMEOUT;
            }
            return CONVMAX2PDF_RESULT.CONVMAX2PDF_OK;
        }

        private static int BigEndian(byte[] data, int iOffset, int iLength)
        {
            int value = 0;
            for (int i = 0; i < iLength; i++)
                value = (value << 8) | data[iOffset + i];
            return value;
        }

        /// <summary>
        /// Returns the whole file when it is a JPEG whose frame header gives its size.
        /// </summary>
        private static byte[] ReadJpeg(byte[] data, out string sImageDictionary, out int iWidth, out int iHeight)
        {
            sImageDictionary = null;
            iWidth = iHeight = 0;
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                return null;
            int i = 2;
            while (i + 9 < data.Length && data[i] == 0xFF)
            {
                int marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    int iComponents = data[i + 9];
                    string sColorSpace = iComponents == 1 ? "/DeviceGray" : iComponents == 4 ? "/DeviceCMYK" : "/DeviceRGB";
                    iWidth = BigEndian(data, i + 7, 2);
                    iHeight = BigEndian(data, i + 5, 2);
                    sImageDictionary = String.Format("/Width {0} /Height {1} /ColorSpace {2} /BitsPerComponent 8 /Filter /DCTDecode", iWidth, iHeight, sColorSpace);
                    return data;
                }
                i += 2 + BigEndian(data, i + 2, 2);
            }
            return null;
        }

        /// <summary>
        /// Returns the joined IDAT data of an 8-bit grey or RGB PNG that is not interlaced.
        /// </summary>
        private static byte[] ReadPng(byte[] data, out string sImageDictionary, out int iWidth, out int iHeight)
        {
            sImageDictionary = null;
            iWidth = iHeight = 0;
            byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
            if (data.Length < 33)
                return null;
            for (int i = 0; i < signature.Length; i++)
                if (data[i] != signature[i])
                    return null;
            iWidth = BigEndian(data, 16, 4);
            iHeight = BigEndian(data, 20, 4);
            int iBitDepth = data[24], iColorType = data[25], iInterlace = data[28];
            if (iBitDepth != 8 || (iColorType != 0 && iColorType != 2) || iInterlace != 0)
                return null;
            int iColors = iColorType == 0 ? 1 : 3;
            MemoryStream idat = new MemoryStream();
            int iPos = 8;
            while (iPos + 8 <= data.Length)
            {
                int iLength = BigEndian(data, iPos, 4);
                string sType = Encoding.ASCII.GetString(data, iPos + 4, 4);
                if (iLength < 0 || iPos + 12 + iLength > data.Length)
                    return null;
                if (sType == "IDAT")
                    idat.Write(data, iPos + 8, iLength);
                if (sType == "IEND")
                    break;
                iPos += 12 + iLength;
            }
            if (idat.Length == 0)
                return null;
            sImageDictionary = String.Format("/Width {0} /Height {1} /ColorSpace {2} /BitsPerComponent 8 /Filter /FlateDecode /DecodeParms << /Predictor 15 /Colors {3} /BitsPerComponent 8 /Columns {0} >>",
                iWidth, iHeight, iColors == 1 ? "/DeviceGray" : "/DeviceRGB", iColors);
            return idat.ToArray();
        }

        /// <summary>
        /// One page the size of the image, with the image drawn over the whole page.
        /// </summary>
        private static byte[] WritePdf(byte[] image, string sImageDictionary, int iWidth, int iHeight)
        {
            string sWidth = iWidth.ToString(), sHeight = iHeight.ToString();
            string sContent = "q " + sWidth + " 0 0 " + sHeight + " 0 0 cm /Im0 Do Q";
            MemoryStream pdf = new MemoryStream();
            long[] offsets = new long[6];
            Action<string> write = delegate(string s) { byte[] b = Encoding.ASCII.GetBytes(s); pdf.Write(b, 0, b.Length); };
            write("%PDF-1.4\n");
            offsets[1] = pdf.Position;
            write("1 0 obj\n<< /Type /Catalog /Pages 2 0 R >>\nendobj\n");
            offsets[2] = pdf.Position;
            write("2 0 obj\n<< /Type /Pages /Kids [3 0 R] /Count 1 >>\nendobj\n");
            offsets[3] = pdf.Position;
            write("3 0 obj\n<< /Type /Page /Parent 2 0 R /MediaBox [0 0 " + sWidth + " " + sHeight + "] /Resources << /XObject << /Im0 4 0 R >> >> /Contents 5 0 R >>\nendobj\n");
            offsets[4] = pdf.Position;
            write("4 0 obj\n<< /Type /XObject /Subtype /Image " + sImageDictionary + " /Length " + image.Length + " >>\nstream\n");
            pdf.Write(image, 0, image.Length);
            write("\nendstream\nendobj\n");
            offsets[5] = pdf.Position;
            write("5 0 obj\n<< /Length " + sContent.Length + " >>\nstream\n" + sContent + "\nendstream\nendobj\n");
            long lXref = pdf.Position;
            write("xref\n0 6\n0000000000 65535 f \n");
            for (int i = 1; i < offsets.Length; i++)
                write(offsets[i].ToString("D10") + " 00000 n \n");
            write("trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n" + lXref + "\n%%EOF\n");
            return pdf.ToArray();
        }
    }
}
