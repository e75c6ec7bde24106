// Stand-in for the game's main native library (cm3d2): animation files (DLL_AnmParse_*). An anm
// file is UTF-8 text: "ANM<TAB>version", "bone<TAB>path" to start a bone, then
// "comid<TAB>time,value,in,out<TAB>..." lines giving that bone's curves (comid 100..120).
#include "common.h"
#include <cstdio>

namespace {

struct KeyFrame {
	float time, value, in_tangent, out_tangent;
};

struct Curve {
	std::string path;
	int32_t com_id;
	std::vector<KeyFrame> keys;
};

struct AnmParse {
	bool valid = false;
	std::vector<Curve> curves;

	bool Parse(const std::string& text, bool load_l_mune, bool load_r_mune, bool no_chara)
	{
		curves.clear();
		valid = false;
		std::vector<std::string> lines = cm3d2::Split(text, '\n');
		std::string bone;
		bool keep = false;
		for(size_t i = 0; i < lines.size(); ++i) {
			if(!lines[i].empty() && lines[i].back() == '\r') lines[i].pop_back();
			std::vector<std::string> fields = cm3d2::Split(lines[i], '\t');
			if(i == 0) {
				if(fields[0] != "ANM") return false;
				continue;
			}
			if(lines[i].empty()) continue;
			if(fields[0] == "bone" && fields.size() == 2) {
				bone = fields[1];
				keep = no_chara || ((load_l_mune || bone.find("Mune_L") == std::string::npos) && (load_r_mune || bone.find("Mune_R") == std::string::npos));
				continue;
			}
			char* end = nullptr;
			long com_id = std::strtol(fields[0].c_str(), &end, 10);
			if(bone.empty() || *end != 0 || com_id < 100 || com_id > 120) return false;
			Curve curve{bone, int32_t(com_id), {}};
			for(size_t k = 1; k < fields.size(); ++k) {
				KeyFrame key;
				if(std::sscanf(fields[k].c_str(), "%f,%f,%f,%f", &key.time, &key.value, &key.in_tangent, &key.out_tangent) != 4) return false;
				curve.keys.push_back(key);
			}
			if(keep) curves.push_back(curve);
		}
		return valid = true;
	}
};

}

CM3D2_EXPORT void DLL_AnmParse_New(AnmParse** dest) { *dest = new AnmParse(); }

CM3D2_EXPORT void DLL_AnmParse_Delete(AnmParse** data)
{
	delete *data;
	*data = nullptr;
}

CM3D2_EXPORT int32_t DLL_AnmParse_Open(AnmParse** data, cm3d2::File* file, int32_t load_l_mune, int32_t load_r_mune, int32_t no_chara)
{
	if(file == nullptr) return (*data)->valid = false;
	return (*data)->Parse(file->Text(), load_l_mune, load_r_mune, no_chara);
}

CM3D2_EXPORT int32_t DLL_AnmParse_OpenByte(AnmParse** data, const char* src, int32_t size, int32_t load_l_mune, int32_t load_r_mune, int32_t no_chara)
{
	return (*data)->Parse(std::string(src, std::max(0, size)), load_l_mune, load_r_mune, no_chara);
}

CM3D2_EXPORT void DLL_AnmParse_Clear(AnmParse** data)
{
	(*data)->curves.clear();
	(*data)->valid = false;
}

CM3D2_EXPORT int32_t DLL_AnmParse_IsValid(AnmParse** data) { return (*data)->valid; }
CM3D2_EXPORT std::vector<Curve>* DLL_AnmParse_GetAnimationCurveDataList(AnmParse** data) { return &(*data)->curves; }
CM3D2_EXPORT int32_t DLL_AnmParse_AnimationCurveDataList_Size(std::vector<Curve>* list) { return int32_t(list->size()); }
CM3D2_EXPORT Curve* DLL_AnmParse_AnimationCurveDataList_At(std::vector<Curve>* list, int32_t pos) { return &list->at(pos); }
CM3D2_EXPORT const char* DLL_AnmParse_AnimationCurveData_GetPath(Curve* curve) { return curve->path.c_str(); }
CM3D2_EXPORT int32_t DLL_AnmParse_AnimationCurveData_ComID(Curve* curve) { return curve->com_id; }
CM3D2_EXPORT std::vector<KeyFrame>* DLL_AnmParse_AnimationCurveData_KeyFrameList(Curve* curve) { return &curve->keys; }
CM3D2_EXPORT int32_t DLL_AnmParse_KeyFrameList_Size(std::vector<KeyFrame>* keys) { return int32_t(keys->size()); }
CM3D2_EXPORT void DLL_AnmParse_KeyFrameList_At(std::vector<KeyFrame>* keys, int32_t pos, KeyFrame* dest) { *dest = keys->at(pos); }
