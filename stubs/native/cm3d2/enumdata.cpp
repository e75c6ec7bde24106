// Stand-in for the game's main native library (cm3d2): enum tables (DLL_EnumData_*).
#include "common.h"

namespace {
struct EnumData {
	std::vector<std::pair<int32_t, std::string>> members;
};
}

int32_t cm3d2::EnumDataFind(void* enum_data, const std::string& name)
{
	if(enum_data != nullptr) {
		for(auto& member : static_cast<EnumData*>(enum_data)->members) {
			if(Lower(member.second) == Lower(name)) {
				return member.first;
			}
		}
	}
	return -1;
}

CM3D2_EXPORT void* DLL_EnumData_CreateEnumData() { return new EnumData(); }

CM3D2_EXPORT void DLL_EnumData_DeleteEnumData(void* data) { delete static_cast<EnumData*>(data); }

CM3D2_EXPORT int32_t DLL_EnumData_AddMember(void* data, int32_t id, const char* name)
{
	EnumData* table = static_cast<EnumData*>(data);
	for(auto& member : table->members) {
		if(member.first == id || cm3d2::Lower(member.second) == cm3d2::Lower(name)) {
			return 0;
		}
	}
	table->members.emplace_back(id, name);
	return 1;
}

template <class Match>
static int32_t RemoveWhere(void* data, Match match)
{
	auto& members = static_cast<EnumData*>(data)->members;
	auto it = std::find_if(members.begin(), members.end(), match);
	if(it == members.end()) {
		return 0;
	}
	members.erase(it);
	return 1;
}

CM3D2_EXPORT int32_t DLL_EnumData_RemoveMenberAtText(void* data, const char* name)
{
	std::string lower = cm3d2::Lower(name);
	return RemoveWhere(data, [&](auto& member) { return cm3d2::Lower(member.second) == lower; });
}

CM3D2_EXPORT int32_t DLL_EnumData_RemoveMenberAtNumber(void* data, int32_t id)
{
	return RemoveWhere(data, [&](auto& member) { return member.first == id; });
}
