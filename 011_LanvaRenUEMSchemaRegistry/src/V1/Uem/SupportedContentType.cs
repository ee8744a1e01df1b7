using System;
using Avro;
using Avro.Specific;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	/// <summary>
	/// Supported Content Type Values
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "UemSupportedContentType", Origin = "uem.content.proto")]
	[global::Newtonsoft.Json.JsonConverter(typeof(global::Newtonsoft.Json.Converters.StringEnumConverter))]
	[global::System.Text.Json.Serialization.JsonConverter(typeof(global::System.Text.Json.Serialization.JsonStringEnumConverter))]
	public enum SupportedContentType
	{
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_UNKNOWN")] UNKNOWN = 0,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_EXCEL")] EXCEL = 1,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_KEYNOTE")] KEYNOTE = 2,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_NUMBERS")] NUMBERS = 3,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_PAGES")] PAGES = 4,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_PDF")] PDF = 5,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_POWERPOINT")] POWERPOINT = 6,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_WORD")] WORD = 7,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_RICHTEXTFORMAT")] RICHTEXTFORMAT = 8,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_KEYNOTE09")] KEYNOTE09 = 9,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_NUMBERS09")] NUMBERS09 = 10,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_PAGES09")] PAGES09 = 11,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_AAC")] AAC = 12,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_APPLELOSSLESS")] APPLELOSSLESS = 13,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_ALAW")] ALAW = 14,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_IMA4")] IMA4 = 15,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_LINEARPCM")] LINEARPCM = 16,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_MICROLAW")] MICROLAW = 17,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_DVI")] DVI = 18,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_MICROSOFTGSM610")] MICROSOFTGSM610 = 19,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_AES32003")] AES32003 = 20,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_H264")] H264 = 21,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_MPEG4")] MPEG4 = 22,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_TEXT")] TEXT = 23,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_XML")] XML = 24,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_HTML")] HTML = 25,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_JPG")] JPG = 26,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_PNG")] PNG = 27,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_EPUB")] EPUB = 28,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_CSV")] CSV = 29,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_QUICKTIME")] QUICKTIME = 30,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_MP3")] MP3 = 31,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_IBOOKS")] IBOOKS = 32,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_ZIP")] ZIP = 33,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_DWG")] DWG = 34,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_WAV")] WAV = 35,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_WAVE")] WAVE = 36,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_RAR")] RAR = 37,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_MSG")] MSG = 38,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_XDW")] XDW = 39,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_XBD")] XBD = 40,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_XCT")] XCT = 41,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_ONENOTE")] ONENOTE = 42,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_EXE")] EXE = 43,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_BAT")] BAT = 44,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_EDRAWING")] EDRAWING = 45,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_THEME")] THEME = 46,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_TIFF")] TIFF = 47,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_COM")] COM = 48,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_DLL")] DLL = 49,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_GIF")] GIF = 50,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_BMP")] BMP = 51,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_THREEGP")] THREEGP = 52,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_OGG")] OGG = 53,
			[global::ProtoBuf.ProtoEnum(Name = "UEM_SUPPORTED_CONTENT_TYPE_FLV")] FLV = 54,
	}
}
