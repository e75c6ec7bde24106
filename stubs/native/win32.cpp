// Stand-in for the Windows API that the project calls (Kernel32.dll and User32.Dll): text
// conversion with iconv, and one plain window whose title and message boxes go to stderr.
#include <iconv.h>
#include <cerrno>
#include <cstring>
#include <cstdint>
#include <cstdio>
#include <string>
#include <vector>

namespace {
// The stand-in's one window.
int the_window = 1;
std::string window_title;

std::string Utf16ToUtf8(const char16_t* text)
{
	std::string out;
	for(; text != nullptr && *text != 0; ++text) {
		uint32_t c = *text;
		if(c >= 0xD800 && c < 0xDC00 && text[1] >= 0xDC00 && text[1] < 0xE000) {
			c = 0x10000 + ((c - 0xD800) << 10) + (text[1] - 0xDC00);
			++text;
		}
		if(c < 0x80) {
			out += char(c);
		} else if(c < 0x800) {
			out += char(0xC0 | (c >> 6));
			out += char(0x80 | (c & 0x3F));
		} else if(c < 0x10000) {
			out += char(0xE0 | (c >> 12));
			out += char(0x80 | ((c >> 6) & 0x3F));
			out += char(0x80 | (c & 0x3F));
		} else {
			out += char(0xF0 | (c >> 18));
			out += char(0x80 | ((c >> 12) & 0x3F));
			out += char(0x80 | ((c >> 6) & 0x3F));
			out += char(0x80 | (c & 0x3F));
		}
	}
	return out;
}
}

extern "C" {

// Converts CP932 (932) or UTF-8 (65001) text to UTF-16. cb_multi_byte -1 converts up to and
// including the terminating zero. Returns the UTF-16 units written, or the count needed when
// cch_wide_char is 0; 0 on failure.
int32_t MultiByteToWideChar(uint32_t code_page, uint32_t, const char* multi_byte, int32_t cb_multi_byte, char16_t* wide, int32_t cch_wide_char)
{
	const char* from = code_page == 932 ? "CP932" : code_page == 65001 ? "UTF-8" : nullptr;
	if(from == nullptr || multi_byte == nullptr) {
		return 0;
	}
	size_t in_left = cb_multi_byte < 0 ? std::char_traits<char>::length(multi_byte) + 1 : size_t(cb_multi_byte);
	iconv_t cd = iconv_open("UTF-16LE", from);
	if(cd == (iconv_t)-1) {
		return 0;
	}
	std::vector<char16_t> units(in_left * 2 + 1);
	char* in = const_cast<char*>(multi_byte);
	char* out = reinterpret_cast<char*>(units.data());
	size_t out_left = units.size() * sizeof(char16_t);
	// A byte that is invalid or cut off becomes U+FFFD and the conversion goes on after it.
	while(iconv(cd, &in, &in_left, &out, &out_left) == (size_t)-1 && (errno == EILSEQ || errno == EINVAL)) {
		std::memcpy(out, u"\uFFFD", sizeof(char16_t));
		out += sizeof(char16_t);
		out_left -= sizeof(char16_t);
		++in;
		--in_left;
	}
	iconv_close(cd);
	int32_t count = int32_t((units.size() * sizeof(char16_t) - out_left) / sizeof(char16_t));
	if(cch_wide_char == 0) {
		return count;
	}
	if(count > cch_wide_char) {
		return 0;
	}
	std::copy(units.begin(), units.begin() + count, wide);
	return count;
}

void* GetActiveWindow()
{
	return &the_window;
}

void SetWindowText(void*, const char* text)
{
	window_title = text != nullptr ? text : "";
	fprintf(stderr, "[Window title] %s\n", window_title.c_str());
}

// Prints the box and answers OK (1).
int32_t MessageBoxW(void*, const char16_t* text, const char16_t* caption, uint32_t)
{
	fprintf(stderr, "[MessageBox] %s: %s\n", Utf16ToUtf8(caption).c_str(), Utf16ToUtf8(text).c_str());
	return 1;
}

}
