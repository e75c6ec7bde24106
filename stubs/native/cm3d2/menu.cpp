// Stand-in for the game's main native library (cm3d2): the menu database (DLL_MenuDataBase_*,
// DLL_MenuParse_*). It reads every .menu file of a file system on a background thread. A menu
// file is UTF-8 text: "MENU<TAB>version", then "command<TAB>arg..." lines (see README).
#include "common.h"
#include <atomic>
#include <map>
#include <thread>

namespace {

struct Menu {
	bool header_ok = false;
	int32_t version = 0;
	uint64_t hash = 0;
	std::string file_name, parent;
	std::map<std::string, std::vector<std::string>> commands;

	const std::string& Arg(const std::string& command, size_t index = 0) const
	{
		static const std::string empty;
		auto it = commands.find(command);
		return it != commands.end() && index < it->second.size() ? it->second[index] : empty;
	}
	bool Has(const std::string& command) const { return commands.count(command) != 0; }
};

struct MenuDataBase {
	void* mpn = nullptr;
	void* parts_color = nullptr;
	std::vector<Menu> menus;
	size_t index = 0;
	std::atomic<bool> finished{false};
	std::thread worker;

	const Menu& Current() const
	{
		static const Menu none;
		return index < menus.size() ? menus[index] : none;
	}

	const Menu* Find(uint64_t hash) const
	{
		for(auto& menu : menus) {
			if(menu.hash == hash) return &menu;
		}
		return nullptr;
	}

	void Analyse(cm3d2::FileSystem* file_system)
	{
		for(const std::string& path : file_system->ExtensionList("menu")) {
			cm3d2::File* file = file_system->Open(path);
			if(file == nullptr) continue;
			Menu menu;
			menu.file_name = path.substr(path.rfind('/') + 1);
			menu.hash = cm3d2::Hash(menu.file_name);
			std::vector<std::string> lines = cm3d2::Split(file->Text(), '\n');
			delete file;
			for(size_t i = 0; i < lines.size(); ++i) {
				if(!lines[i].empty() && lines[i].back() == '\r') lines[i].pop_back();
				std::vector<std::string> fields = cm3d2::Split(lines[i], '\t');
				if(i == 0) {
					menu.header_ok = fields[0] == "MENU";
					if(menu.header_ok && fields.size() > 1) menu.version = std::atoi(fields[1].c_str());
					if(menu.header_ok) continue;
				}
				if(!fields[0].empty()) menu.commands[fields[0]].assign(fields.begin() + 1, fields.end());
			}
			menu.parent = menu.Arg("parent");
			menus.push_back(std::move(menu));
		}
		finished = true;
	}
};

MenuDataBase* Of(void* data) { return *static_cast<MenuDataBase**>(data); }
const Menu& Current(void* data) { return Of(data)->Current(); }

}

CM3D2_EXPORT void DLL_MenuDataBase_New(MenuDataBase** data, void* mpn, void* parts_color)
{
	*data = new MenuDataBase();
	(*data)->mpn = mpn;
	(*data)->parts_color = parts_color;
}

CM3D2_EXPORT void DLL_MenuDataBase_Delete(MenuDataBase** data)
{
	if((*data)->worker.joinable()) (*data)->worker.join();
	delete *data;
	*data = nullptr;
}

CM3D2_EXPORT void DLL_MenuDataBase_StartAnalysis(void* data, cm3d2::FileSystem* file_system)
{
	MenuDataBase* db = Of(data);
	if(db->worker.joinable()) db->worker.join();
	db->menus.clear();
	db->finished = false;
	db->worker = std::thread([db, file_system] { db->Analyse(file_system); });
}

CM3D2_EXPORT int32_t DLL_MenuDataBase_JobFinished(void* data) { return Of(data)->finished; }
CM3D2_EXPORT int32_t DLL_MenuDataBase_Size(void* data) { return Of(data)->finished ? int32_t(Of(data)->menus.size()) : 0; }
CM3D2_EXPORT void DLL_MenuDataBase_SetIndex(void* data, int32_t index) { Of(data)->index = size_t(index); }

CM3D2_EXPORT const char* DLL_MenuDataBase_GetFileNameToNativeHash(void* data, uint64_t hash)
{
	const Menu* menu = Of(data)->Find(hash);
	return menu != nullptr ? menu->file_name.c_str() : nullptr;
}

CM3D2_EXPORT const char* DLL_MenuDataBase_GetParentFileNameToNativeHash(void* data, uint64_t hash)
{
	const Menu* menu = Of(data)->Find(hash);
	return menu != nullptr && !menu->parent.empty() ? menu->parent.c_str() : nullptr;
}

CM3D2_EXPORT int32_t DLL_MenuParse_GetHeaderCheck(void* data) { return Current(data).header_ok; }
CM3D2_EXPORT int32_t DLL_MenuParse_GetVersion(void* data) { return Current(data).version; }
CM3D2_EXPORT uint64_t DLL_MenuParse_GetNativeHash(void* data) { return Current(data).hash; }
CM3D2_EXPORT const char* DLL_MenuParse_GetSrcFileName(void* data) { return Current(data).Arg("src").c_str(); }
CM3D2_EXPORT const char* DLL_MenuParse_GetItemName(void* data) { return Current(data).Arg("item").c_str(); }
CM3D2_EXPORT const char* DLL_MenuParse_GetCategoryName(void* data) { return Current(data).Arg("category_name").c_str(); }
CM3D2_EXPORT const char* DLL_MenuParse_GetInfoText(void* data) { return Current(data).Arg("info").c_str(); }
CM3D2_EXPORT const char* DLL_MenuParse_GetMenuName(void* data) { return Current(data).Arg("name").c_str(); }
CM3D2_EXPORT const char* DLL_MenuParse_GetItemInfoText(void* data) { return Current(data).Arg("item_info").c_str(); }
CM3D2_EXPORT const char* DLL_MenuParse_GetCategoryMpnText(void* data) { return Current(data).Arg("category").c_str(); }

CM3D2_EXPORT int32_t DLL_MenuParse_GetCategoryMpn(void* data)
{
	return cm3d2::EnumDataFind(Of(data)->mpn, Current(data).Arg("category"));
}

CM3D2_EXPORT int32_t DLL_MenuParse_GetColorSetMpn(void* data)
{
	return cm3d2::EnumDataFind(Of(data)->mpn, Current(data).Arg("color_set"));
}

CM3D2_EXPORT const char* DLL_MenuParse_GetMenuNameInColorSet(void* data) { return Current(data).Arg("color_set", 1).c_str(); }

CM3D2_EXPORT int32_t DLL_MenuParse_GetMultiColorId(void* data)
{
	return cm3d2::EnumDataFind(Of(data)->parts_color, Current(data).Arg("multi_color"));
}

CM3D2_EXPORT const char* DLL_MenuParse_GetIconS(void* data) { return Current(data).Arg("icon").c_str(); }
CM3D2_EXPORT const char* DLL_MenuParse_GetSaveItem(void* data) { return Current(data).Arg("save_item").c_str(); }
CM3D2_EXPORT int32_t DLL_MenuParse_GetBoDelOnly(void* data) { return Current(data).Has("del_only"); }
CM3D2_EXPORT const char* DLL_MenuParse_GetPriorityText(void* data) { return Current(data).Arg("priority").c_str(); }
CM3D2_EXPORT int32_t DLL_MenuParse_GetIsMan(void* data) { return Current(data).Has("man"); }
