// Stand-in for the game's main native library (cm3d2): shared pieces of its object model.
// One native file type (bytes in memory plus a position) and one abstract file system that the
// folder, archive and delegate file systems implement; every "interface file" and "wide file
// system" pointer handed to C# is one of these two.
#pragma once
#include <algorithm>
#include <atomic>
#include <cstdint>
#include <cstring>
#include <string>
#include <vector>

#define CM3D2_EXPORT extern "C" __attribute__((visibility("default")))

namespace cm3d2 {

struct File {
	std::vector<uint8_t> bytes;
	int64_t pos = 0;
	std::string Text() const { return std::string(bytes.begin(), bytes.end()); }
};

class FileSystem {
public:
	virtual ~FileSystem() {}
	virtual bool Exists(const std::string& name) = 0;
	// A new file, or null when there is none by that name.
	virtual File* Open(const std::string& name) = 0;
	// Every file with that extension (without the dot, ignoring case).
	virtual std::vector<std::string> ExtensionList(const std::string& extension) = 0;
};

inline std::string Lower(std::string text)
{
	std::transform(text.begin(), text.end(), text.begin(), [](unsigned char c) { return char(std::tolower(c)); });
	return text;
}

// A fixed 64-bit hash (FNV-1a) of the lower-cased text.
inline uint64_t Hash(const std::string& text)
{
	uint64_t hash = 14695981039346656037ull;
	for(unsigned char c : Lower(text)) {
		hash = (hash ^ c) * 1099511628211ull;
	}
	return hash;
}

// One process-wide counter for the unique ids of all script and scenario objects.
inline uint64_t NextUniqueId()
{
	static std::atomic<uint64_t> counter{0};
	return ++counter;
}

// Writes UTF-8 text into a caller's buffer, zero-ended and cut to fit; returns the bytes written.
inline int32_t WriteText(const std::string& text, char* dest, int32_t dest_size)
{
	if(dest == nullptr || dest_size <= 0) {
		return 0;
	}
	int32_t size = std::min<int32_t>(int32_t(text.size()), dest_size - 1);
	std::memcpy(dest, text.data(), size);
	dest[size] = 0;
	return size;
}

inline std::vector<std::string> Split(const std::string& text, char separator)
{
	std::vector<std::string> parts;
	size_t start = 0;
	for(size_t end; (end = text.find(separator, start)) != std::string::npos; start = end + 1) {
		parts.push_back(text.substr(start, end - start));
	}
	parts.push_back(text.substr(start));
	return parts;
}

// A script value: void, string, integer or real, converted as the script language does.
struct Variant {
	enum Type { kVoid = 0, kString = 2, kInteger = 4, kReal = 5 };
	Type type = kVoid;
	std::string text;
	int64_t integer = 0;
	double real = 0;

	static Variant Integer(int64_t value) { Variant v; v.type = kInteger; v.integer = value; return v; }
	static Variant Real(double value) { Variant v; v.type = kReal; v.real = value; return v; }
	static Variant String(const std::string& value) { Variant v; v.type = kString; v.text = value; return v; }
	int64_t AsInteger() const;
	double AsReal() const;
	std::string AsString() const;
};

// The script object behind DLL_TJS_* (tjs.cpp): its file system, and evaluation of a text whose
// errors go to its console. False when the text failed.
FileSystem* TjsFileSystem(void* script);
bool TjsEval(void* script, const std::string& text, Variant* result);

// The enum table behind DLL_EnumData_* (enumdata.cpp); -1 when the name is absent.
int32_t EnumDataFind(void* enum_data, const std::string& name);

}
