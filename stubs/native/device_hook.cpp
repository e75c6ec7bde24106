// Stand-in for the game's device library (device_hook). The colour palette does its real work on
// the CPU over the engine stand-in's textures ({int32 width; int32 height; uint8_t* rgba}).
// Monitors and desktop duplication are plain stand-ins over the X display (libX11): each X screen
// is one monitor, and a duplication copies its screen into a texture.
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <algorithm>
#include <cmath>
#include <cstdint>
#include <cstring>
#include <map>
#include <string>
#include <vector>

#define EXPORT extern "C" __attribute__((visibility("default")))

namespace {

struct Texture {
	int32_t width;
	int32_t height;
	uint8_t* rgba;
};

struct HslParam {
	int32_t brightness;  // -255..255, added to the lightness
	int32_t contrast;    // -100..100, scales around the middle by (contrast + 200) / 100
	int32_t hue;         // 0..255 for 0..360 degrees
	int32_t sat;         // 0..255 for 0..1
};

struct Rect {
	int32_t left, top, right, bottom;
};

struct Rgba {
	uint8_t r, g, b, a;
};

typedef std::vector<Rgba> Table;

double HueToRgb(double p, double q, double t)
{
	if(t < 0) t += 1;
	if(t > 1) t -= 1;
	if(t < 1.0 / 6) return p + (q - p) * 6 * t;
	if(t < 1.0 / 2) return q;
	if(t < 2.0 / 3) return p + (q - p) * (2.0 / 3 - t) * 6;
	return p;
}

// Entry l is the colour for lightness l under the params.
Table MakeTable(const HslParam& param)
{
	Table table(256);
	for(int l = 0; l < 256; ++l) {
		double light = std::clamp(l + param.brightness, 0, 255);
		light = std::clamp((light - 127.5) * (param.contrast + 200) / 100.0 + 127.5, 0.0, 255.0) / 255.0;
		double h = param.hue / 255.0, s = param.sat / 255.0;
		double q = light < 0.5 ? light * (1 + s) : light + s - light * s, p = 2 * light - q;
		double rgb[3] = {HueToRgb(p, q, h + 1.0 / 3), HueToRgb(p, q, h), HueToRgb(p, q, h - 1.0 / 3)};
		if(s == 0) rgb[0] = rgb[1] = rgb[2] = light;
		table[l] = Rgba{uint8_t(std::lround(rgb[0] * 255)), uint8_t(std::lround(rgb[1] * 255)), uint8_t(std::lround(rgb[2] * 255)), 255};
	}
	return table;
}

// Entries below the threshold come from the shadow params.
Table MakeShadowTable(const HslParam& param, const HslParam& shadow, int32_t threshold)
{
	Table table = MakeTable(param), shadow_table = MakeTable(shadow);
	std::copy(shadow_table.begin(), shadow_table.begin() + std::clamp(threshold, 0, 256), table.begin());
	return table;
}

void WriteTable(const Table& table, Texture* texture)
{
	for(int i = 0; i < std::min(256, texture->width); ++i) std::memcpy(texture->rgba + i * 4, &table[i], 4);
}

void Convert(const Table& table, const uint8_t* pixels, Texture* texture, const Rect* rect)
{
	for(int y = 0; y < texture->height; ++y) {
		for(int x = 0; x < texture->width; ++x) {
			if(rect != nullptr && (x < rect->left || x >= rect->right || y < rect->top || y >= rect->bottom)) continue;
			const uint8_t* src = pixels + (y * texture->width + x) * 4;
			int lightness = (std::max({src[0], src[1], src[2]}) + std::min({src[0], src[1], src[2]})) / 2;
			uint8_t* dest = texture->rgba + (y * texture->width + x) * 4;
			std::memcpy(dest, &table[lightness], 3);
			dest[3] = src[3];
		}
	}
}

struct Monitor {
	std::string name;
	int32_t width, height;
	bool primary;
};

struct Duplication {
	Display* display;
	int screen;
	int32_t event_id;
	Texture* texture = nullptr;
};

std::map<int32_t, Duplication*> duplications;
int32_t next_event_id = 1;

std::vector<Monitor> Snapshot(Display* display)
{
	std::vector<Monitor> monitors;
	for(int i = 0; display != nullptr && i < ScreenCount(display); ++i) {
		monitors.push_back(Monitor{std::string(DisplayString(display)) + "." + std::to_string(i), DisplayWidth(display, i), DisplayHeight(display, i), i == DefaultScreen(display)});
	}
	return monitors;
}

void OnRenderEvent(int event_id)
{
	auto it = duplications.find(event_id);
	if(it == duplications.end() || it->second->texture == nullptr) return;
	Duplication* d = it->second;
	Texture* texture = d->texture;
	int width = std::min(texture->width, DisplayWidth(d->display, d->screen));
	int height = std::min(texture->height, DisplayHeight(d->display, d->screen));
	XImage* image = XGetImage(d->display, RootWindow(d->display, d->screen), 0, 0, width, height, AllPlanes, ZPixmap);
	if(image == nullptr) return;
	auto channel = [](unsigned long pixel, unsigned long mask) {
		if(mask == 0) return uint8_t(0);
		int shift = __builtin_ctzl(mask);
		unsigned long max = mask >> shift;
		return uint8_t(((pixel & mask) >> shift) * 255 / max);
	};
	for(int y = 0; y < height; ++y) {
		for(int x = 0; x < width; ++x) {
			unsigned long pixel = XGetPixel(image, x, y);
			uint8_t* dest = texture->rgba + (y * texture->width + x) * 4;
			dest[0] = channel(pixel, image->red_mask);
			dest[1] = channel(pixel, image->green_mask);
			dest[2] = channel(pixel, image->blue_mask);
			dest[3] = 255;
		}
	}
	XDestroyImage(image);
}

}

// Colour palette.
EXPORT void* CreateDeviceData() { return new int(0); }
EXPORT void DeleteDeviceData(void* device) { delete static_cast<int*>(device); }

EXPORT void DLL_Color_WriteColorTableToTexture(void*, HslParam* param, Texture* texture) { WriteTable(MakeTable(*param), texture); }

EXPORT void DLL_Color_WriteColorShadowTableToTexture(void*, HslParam* param, HslParam* shadow, int32_t threshold, Texture* texture)
{
	WriteTable(MakeShadowTable(*param, *shadow, threshold), texture);
}

EXPORT void DLL_Color_ConvertColor(void*, HslParam* param, uint8_t* pixels, Texture* texture)
{
	Convert(MakeTable(*param), pixels, texture, nullptr);
}

EXPORT void DLL_Color_ConvertColorRect(void*, HslParam* param, uint8_t* pixels, Rect* rect, Texture* texture)
{
	Convert(MakeTable(*param), pixels, texture, rect);
}

EXPORT void DLL_Color_ConvertColorShadow(void*, HslParam* param, HslParam* shadow, int32_t threshold, uint8_t* pixels, Texture* texture)
{
	Convert(MakeShadowTable(*param, *shadow, threshold), pixels, texture, nullptr);
}

EXPORT void DLL_Color_ConvertColorShadowRect(void*, HslParam* param, HslParam* shadow, int32_t threshold, uint8_t* pixels, Rect* rect, Texture* texture)
{
	Convert(MakeShadowTable(*param, *shadow, threshold), pixels, texture, rect);
}

EXPORT int32_t DLL_Color_CreateByteDataFromTexture(void*, Texture* texture, uint8_t* dest)
{
	int32_t size = texture->width * texture->height * 4;
	std::memcpy(dest, texture->rgba, size);
	return size;
}

// Monitors: a snapshot of the X screens.
EXPORT void* CreateMonitorData()
{
	Display* display = XOpenDisplay(nullptr);
	auto* monitors = new std::vector<Monitor>(Snapshot(display));
	if(display != nullptr) XCloseDisplay(display);
	return monitors;
}

EXPORT void DeleteMonitorData(void* data) { delete static_cast<std::vector<Monitor>*>(data); }

static const Monitor* MonitorAt(void* data, int no)
{
	auto* monitors = static_cast<std::vector<Monitor>*>(data);
	return no >= 0 && no < int(monitors->size()) ? &(*monitors)[no] : nullptr;
}

EXPORT int32_t GetMonitorCount(void* data) { return int32_t(static_cast<std::vector<Monitor>*>(data)->size()); }

EXPORT void GetMonitorName(void* data, int32_t no, char* dest, int32_t size)
{
	// A number out of range gives an empty name.
	const Monitor* monitor = MonitorAt(data, no);
	if(dest == nullptr || size <= 0) return;
	const std::string name = monitor != nullptr ? monitor->name : "";
	int32_t n = std::min<int32_t>(int32_t(name.size()), size - 1);
	std::memcpy(dest, name.data(), n);
	dest[n] = 0;
}

EXPORT int32_t GetMonitorWidth(void* data, int32_t no) { return MonitorAt(data, no) ? MonitorAt(data, no)->width : 0; }
EXPORT int32_t GetMonitorHeight(void* data, int32_t no) { return MonitorAt(data, no) ? MonitorAt(data, no)->height : 0; }
EXPORT int32_t IsMonitorPrimary(void* data, int32_t no) { return MonitorAt(data, no) ? MonitorAt(data, no)->primary : 0; }

// Desktop duplication of one X screen.
EXPORT void* CreateDesktopDuplication(const char* device_name)
{
	Display* display = XOpenDisplay(nullptr);
	std::vector<Monitor> monitors = Snapshot(display);
	for(size_t i = 0; device_name != nullptr && i < monitors.size(); ++i) {
		if(monitors[i].name == device_name) {
			Duplication* d = new Duplication{display, int(i), next_event_id++};
			duplications[d->event_id] = d;
			return d;
		}
	}
	if(display != nullptr) XCloseDisplay(display);
	return nullptr;
}

EXPORT void DeleteDesktopDuplication(Duplication* d)
{
	if(d == nullptr) return;
	duplications.erase(d->event_id);
	XCloseDisplay(d->display);
	delete d;
}

EXPORT void SetDesktopDuplicationDrawTex(Duplication* d, Texture* texture) { d->texture = texture; }
EXPORT int32_t GetDesktopDuplicationRenderID(Duplication* d) { return d->event_id; }
EXPORT void* GetDesktopDuplicationRenderEventFunc() { return reinterpret_cast<void*>(&OnRenderEvent); }
EXPORT int32_t GetDesktopDuplicationRenderWidth(Duplication* d) { return DisplayWidth(d->display, d->screen); }
EXPORT int32_t GetDesktopDuplicationRenderHeight(Duplication* d) { return DisplayHeight(d->display, d->screen); }
EXPORT int32_t GetDesktopDuplicationIsMousePointerVisible(Duplication*) { return 1; }

static void Pointer(Duplication* d, int* x, int* y)
{
	Window root, child;
	int wx, wy;
	unsigned int mask;
	*x = *y = 0;
	XQueryPointer(d->display, RootWindow(d->display, d->screen), &root, &child, x, y, &wx, &wy, &mask);
}

EXPORT int32_t GetDesktopDuplicationGetMousePointerX(Duplication* d)
{
	int x, y;
	Pointer(d, &x, &y);
	return x;
}

EXPORT int32_t GetDesktopDuplicationGetMousePointerY(Duplication* d)
{
	int x, y;
	Pointer(d, &x, &y);
	return y;
}
