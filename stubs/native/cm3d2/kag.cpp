// Stand-in for the game's main native library (cm3d2): the scenario interpreter (DLL_KAG_*,
// DLL_KAG_TAG_*). Lines starting ';' are comments, '*label' (or '*label|title') a label,
// '@tag attr=value ...' one tag; other lines are text with [tag ...] inside, '[[' a literal '['.
// Built-in tags: jump, call, return, rcall, rreturn. A value starting '&' is evaluated by the
// scenario's script object.
#include "common.h"
#include <cstdio>
#include <map>
#include <set>

using cm3d2::Variant;

namespace {

struct Scenario;

typedef bool (*TagCallBack)(void* tag);
typedef void (*LabelCallBack)(Scenario* scenario, bool readed);
typedef void (*ReplaceCallBack)(Scenario* scenario, const char* file_name, char* dest, int32_t dest_size);
typedef void (*FileLabelCallBack)(Scenario* scenario, const char* file_name, const char* label_name);
typedef void (*ReturnCallBack)(Scenario* scenario, const char* file_name, int32_t line);

struct Place {
	std::string file;
	int32_t line;
	size_t pos;
	std::string label;
};

struct Tag {
	Scenario* owner;
	std::string name;
	std::vector<std::pair<std::string, std::string>> attributes;

	const std::string* Find(const std::string& attribute) const
	{
		for(auto& item : attributes) {
			if(item.first == attribute) return &item.second;
		}
		return nullptr;
	}
	std::string Value(const std::string& attribute) const;
	bool Evaluate(const std::string& raw, Variant* result) const;
};

struct Scenario {
	uint64_t id = cm3d2::NextUniqueId();
	void* script = nullptr;
	cm3d2::FileSystem* file_system = nullptr;
	ReplaceCallBack on_replace = nullptr;
	FileLabelCallBack on_load = nullptr, on_call = nullptr, on_rcall = nullptr, on_rreturn = nullptr;
	ReturnCallBack on_return = nullptr;
	LabelCallBack on_label = nullptr;
	std::map<uint64_t, TagCallBack> tags;
	std::map<std::string, std::vector<std::string>> cache;
	std::string file, label, text;
	std::vector<std::string> lines, string_lines;
	int32_t line = 0;
	size_t pos = 0;
	bool executing = false;
	std::vector<Place> call_stack, rcall_stack;
	std::set<std::string> recorded, finished;

	static std::vector<std::string> Lines(const std::string& text)
	{
		std::vector<std::string> lines = cm3d2::Split(text, '\n');
		for(auto& line : lines) {
			if(!line.empty() && line.back() == '\r') line.pop_back();
		}
		return lines;
	}

	// The lines of a scenario file, renamed by the Replace callback when set; null when it is missing.
	const std::vector<std::string>* Read(std::string& name)
	{
		if(on_replace != nullptr) {
			std::vector<char> buffer(1024, 0);
			on_replace(this, name.c_str(), buffer.data(), int32_t(buffer.size()) - 1);
			if(buffer[0] != 0) name = buffer.data();
		}
		auto cached = cache.find(cm3d2::Lower(name));
		if(cached == cache.end()) {
			cm3d2::File* source = file_system != nullptr ? file_system->Open(name) : nullptr;
			if(source == nullptr) return nullptr;
			cached = cache.emplace(cm3d2::Lower(name), Lines(source->Text())).first;
			delete source;
		}
		return &cached->second;
	}

	// Starts a scenario file; false when it is missing.
	bool Open(std::string name)
	{
		const std::vector<std::string>* source = Read(name);
		if(source != nullptr) Start(name, *source);
		return source != nullptr;
	}

	// Starts the lines as the named file, at its top and with no label.
	void Start(const std::string& name, const std::vector<std::string>& source)
	{
		file = name;
		lines = source;
		line = 0;
		pos = 0;
		label.clear();
		executing = true;
	}

	// The line of a label (without '*'), or -1.
	static int32_t LabelLine(const std::vector<std::string>& lines, const std::string& name)
	{
		for(size_t i = 0; i < lines.size(); ++i) {
			if(!lines[i].empty() && lines[i][0] == '*' && lines[i].substr(1, lines[i].find('|') - 1) == name) return int32_t(i);
		}
		return -1;
	}

	void GoToLabel(std::string name)
	{
		if(!name.empty() && name[0] == '*') name.erase(0, 1);
		int32_t found = LabelLine(lines, name);
		if(found < 0) return;
		line = found;
		pos = 0;
		label = name;
	}

	// Moves to storage/target; the file is opened again only when it changes. A storage or target
	// that is missing is named on stderr, the scenario stays after the tag and false is returned.
	bool Jump(const Tag& tag)
	{
		std::string target = tag.Value("target");
		if(!target.empty() && target[0] == '*') target.erase(0, 1);
		std::string storage = tag.Value("storage");
		bool other = !storage.empty() && cm3d2::Lower(storage) != cm3d2::Lower(file);
		const std::vector<std::string>* source = other ? Read(storage) : &lines;
		if(source == nullptr || (!target.empty() && LabelLine(*source, target) < 0)) {
			std::fprintf(stderr, "[KAG] %s not found: %s\n", source == nullptr ? "storage" : "label", (source == nullptr ? storage : "*" + target).c_str());
			return false;
		}
		if(other) {
			Start(storage, *source);
			if(on_load != nullptr) on_load(this, file.c_str(), target.c_str());
		} else {
			line = 0;
			pos = 0;
		}
		if(!target.empty()) GoToLabel(target);
		return true;
	}

	void Return(std::vector<Place>& stack)
	{
		if(stack.empty()) return;
		Place place = stack.back();
		stack.pop_back();
		if(place.file.empty()) Start("", string_lines);
		else if(place.file != file) Open(place.file);
		line = place.line;
		pos = place.pos;
		label = place.label;
	}

	// Runs one tag; true when its callback asks to stop.
	bool Run(const Tag& tag)
	{
		std::string name = cm3d2::Lower(tag.name);
		if(name == "jump") {
			Jump(tag);
		} else if(name == "call" || name == "rcall") {
			Place here{file, line, pos, label};
			if(Jump(tag)) {
				(name == "call" ? call_stack : rcall_stack).push_back(here);
				FileLabelCallBack callback = name == "call" ? on_call : on_rcall;
				if(callback != nullptr) callback(this, file.c_str(), label.c_str());
			}
		} else if(name == "return") {
			Return(call_stack);
			if(on_return != nullptr) on_return(this, file.c_str(), line);
		} else if(name == "rreturn") {
			Return(rcall_stack);
			if(on_rreturn != nullptr) on_rreturn(this, file.c_str(), label.c_str());
		} else {
			auto it = tags.find(cm3d2::Hash(tag.name));
			if(it != tags.end() && it->second != nullptr) {
				return it->second(const_cast<Tag*>(&tag));
			}
		}
		return false;
	}

	Tag Parse(const std::string& body) const
	{
		Tag tag{const_cast<Scenario*>(this), "", {}};
		size_t i = 0;
		auto skip = [&] { while(i < body.size() && std::isspace((unsigned char)body[i])) ++i; };
		auto word = [&] {
			size_t start = i;
			while(i < body.size() && !std::isspace((unsigned char)body[i]) && body[i] != '=') ++i;
			return body.substr(start, i - start);
		};
		skip();
		tag.name = word();
		for(skip(); i < body.size(); skip()) {
			std::string attribute = word();
			skip();
			std::string value = "true";
			if(i < body.size() && body[i] == '=') {
				++i;
				skip();
				if(i < body.size() && (body[i] == '"' || body[i] == '\'')) {
					size_t end = body.find(body[i], i + 1);
					if(end == std::string::npos) end = body.size();
					value = body.substr(i + 1, end - i - 1);
					i = std::min(end + 1, body.size());
				} else {
					size_t start = i;
					while(i < body.size() && !std::isspace((unsigned char)body[i])) ++i;
					value = body.substr(start, i - start);
				}
			}
			if(attribute.empty()) {
				++i;
				continue;
			}
			// A repeated attribute keeps the last value written.
			tag.attributes.erase(std::remove_if(tag.attributes.begin(), tag.attributes.end(), [&](const auto& item) { return item.first == attribute; }), tag.attributes.end());
			tag.attributes.emplace_back(attribute, value);
		}
		return tag;
	}

	void NextLine()
	{
		++line;
		pos = 0;
	}

	bool Exec()
	{
		while(executing) {
			if(line < 0 || line >= int32_t(lines.size())) {
				executing = false;
				break;
			}
			const std::string current = lines[line];
			if(pos == 0 && (current.empty() || current[0] == ';')) {
				NextLine();
			} else if(pos == 0 && current[0] == '*') {
				label = current.substr(1, current.find('|') - 1);
				bool readed = !recorded.insert(file + "\n" + label).second;
				NextLine();
				if(on_label != nullptr) on_label(this, readed);
			} else if(pos == 0 && current[0] == '@') {
				NextLine();
				if(Run(Parse(current.substr(1)))) return true;
			} else if(pos >= current.size()) {
				NextLine();
			} else if(current.compare(pos, 2, "[[") == 0) {
				text += '[';
				pos += 2;
			} else if(current[pos] == '[') {
				size_t end = pos + 1;
				for(char quote = 0; end < current.size() && (quote != 0 || current[end] != ']'); ++end) {
					if(current[end] == '"' || current[end] == '\'') quote = quote == 0 ? current[end] : quote == current[end] ? 0 : quote;
				}
				std::string body = current.substr(pos + 1, end - pos - 1);
				pos = end + 1;
				if(Run(Parse(body))) return true;
			} else {
				text += current[pos++];
			}
		}
		return false;
	}
};

std::string Tag::Value(const std::string& attribute) const
{
	const std::string* value = Find(attribute);
	if(value == nullptr) return "";
	Variant result;
	return Evaluate(*value, &result) ? result.AsString() : *value;
}

// A value starting '&' is evaluated by the scenario's script object; false for any other value.
bool Tag::Evaluate(const std::string& raw, Variant* result) const
{
	if(raw.empty() || raw[0] != '&' || owner->script == nullptr) return false;
	*result = Variant();
	cm3d2::TjsEval(owner->script, raw.substr(1), result);
	return true;
}

Scenario* Of(void* data) { return *static_cast<Scenario**>(data); }

}

CM3D2_EXPORT uint64_t DLL_KAG_GetUniqueIDFromBasicKagScriptPtr(Scenario* scenario) { return scenario->id; }

CM3D2_EXPORT void DLL_KAG_Create(void** tjs_data, Scenario** data)
{
	*data = new Scenario();
	(*data)->script = *tjs_data;
	(*data)->file_system = cm3d2::TjsFileSystem(*tjs_data);
}

CM3D2_EXPORT void DLL_KAG_Delete(Scenario** data)
{
	delete *data;
	*data = nullptr;
}

CM3D2_EXPORT void DLL_KAG_ClearCallStack(void* data)
{
	Of(data)->call_stack.clear();
	Of(data)->rcall_stack.clear();
}

CM3D2_EXPORT int32_t DLL_KAG_GetCallStackDepth(void* data) { return int32_t(Of(data)->call_stack.size()); }
CM3D2_EXPORT int32_t DLL_KAG_GetRCallStackDepth(void* data) { return int32_t(Of(data)->rcall_stack.size()); }
CM3D2_EXPORT void DLL_KAG_SetFileSystem(void* data, cm3d2::FileSystem* file_system) { Of(data)->file_system = file_system; }
CM3D2_EXPORT void DLL_KAG_SetReplaceFunction(void* data, ReplaceCallBack callback) { Of(data)->on_replace = callback; }
CM3D2_EXPORT void DLL_KAG_SetOnScenarioLoadFunction(void* data, FileLabelCallBack callback) { Of(data)->on_load = callback; }
CM3D2_EXPORT void DLL_KAG_SetOnCallFunction(void* data, FileLabelCallBack callback) { Of(data)->on_call = callback; }
CM3D2_EXPORT void DLL_KAG_SetOnRCallFunction(void* data, FileLabelCallBack callback) { Of(data)->on_rcall = callback; }
CM3D2_EXPORT void DLL_KAG_SetOnReturnFunction(void* data, ReturnCallBack callback) { Of(data)->on_return = callback; }
CM3D2_EXPORT void DLL_KAG_SetOnRReturnFunction(void* data, FileLabelCallBack callback) { Of(data)->on_rreturn = callback; }
CM3D2_EXPORT void DLL_KAG_SetOnLabelCallBackFunction(void* data, LabelCallBack callback) { Of(data)->on_label = callback; }

CM3D2_EXPORT uint64_t DLL_KAG_GetKey(void*, const char* tag_name) { return cm3d2::Hash(tag_name); }

CM3D2_EXPORT uint64_t DLL_KAG_AddTag(void* data, const char* tag_name, TagCallBack callback)
{
	uint64_t key = cm3d2::Hash(tag_name);
	Of(data)->tags[key] = callback;
	return key;
}

CM3D2_EXPORT int32_t DLL_KAG_RemoveTag(void* data, const char* tag_name) { return Of(data)->tags.erase(cm3d2::Hash(tag_name)) != 0; }

CM3D2_EXPORT void DLL_KAG_LoadScenario(void* data, const char* file_name)
{
	Scenario* scenario = Of(data);
	if(scenario->Open(file_name) && scenario->on_load != nullptr) scenario->on_load(scenario, scenario->file.c_str(), "");
}

CM3D2_EXPORT void DLL_KAG_LoadScenarioString(void* data, const char* text)
{
	Scenario* scenario = Of(data);
	scenario->file.clear();
	scenario->lines = scenario->string_lines = Scenario::Lines(text);
	scenario->line = 0;
	scenario->pos = 0;
	scenario->executing = true;
}

CM3D2_EXPORT void DLL_KAG_GoToLabel(void* data, const char* label_name) { Of(data)->GoToLabel(label_name); }
CM3D2_EXPORT void DLL_KAG_TextClear(void* data) { Of(data)->text.clear(); }
CM3D2_EXPORT int32_t DLL_KAG_Exec(void* data) { return Of(data)->Exec(); }
CM3D2_EXPORT void DLL_KAG_ClearScnearioCache(void* data) { Of(data)->cache.clear(); }
CM3D2_EXPORT int32_t DLL_KAG_IsExecScenario(void* data) { return Of(data)->executing; }
CM3D2_EXPORT void DLL_KAG_GetStoragename(void* data, char* dest, int32_t size) { cm3d2::WriteText(Of(data)->file, dest, size); }
CM3D2_EXPORT void DLL_KAG_GetCurrentLabel(void* data, char* dest, int32_t size) { cm3d2::WriteText(Of(data)->label, dest, size); }
CM3D2_EXPORT int32_t DLL_KAG_GetCurrentLine(void* data) { return Of(data)->line; }

CM3D2_EXPORT int32_t DLL_KAG_GetText(void* data, char* dest, int32_t size)
{
	cm3d2::WriteText(Of(data)->text, dest, size);
	return !Of(data)->text.empty();
}

CM3D2_EXPORT void DLL_KAG_AddFinishFile(void* data, const char* file_name) { Of(data)->finished.insert(cm3d2::Lower(file_name)); }
CM3D2_EXPORT int32_t DLL_KAG_GetFinishFile(void* data, const char* file_name) { return Of(data)->finished.count(cm3d2::Lower(file_name)) != 0; }

CM3D2_EXPORT void DLL_KAG_AddRecordLabel(void* data, const char* file_name, const char* label_name)
{
	Of(data)->recorded.insert(std::string(file_name) + "\n" + label_name);
}

CM3D2_EXPORT int32_t DLL_KAG_GetRecordLabel(void* data, const char* file_name, const char* label_name)
{
	return Of(data)->recorded.count(std::string(file_name) + "\n" + label_name) != 0;
}

// Serialize data: zero-ended text, one record a line, fields split by TAB: the position, then
// "c" and "r" lines for the two call stacks and "l" lines for the recorded labels.
CM3D2_EXPORT std::string* DLL_KAG_CreateSerializeData(void* data)
{
	Scenario* s = Of(data);
	std::string* out = new std::string(s->file + "\t" + s->label + "\t" + std::to_string(s->line) + "\t" + std::to_string(s->pos) + "\n");
	for(auto* stack : {&s->call_stack, &s->rcall_stack}) {
		for(auto& place : *stack) {
			*out += std::string(stack == &s->call_stack ? "c" : "r") + "\t" + place.file + "\t" + place.label + "\t" + std::to_string(place.line) + "\t" + std::to_string(place.pos) + "\n";
		}
	}
	for(auto& item : s->recorded) *out += "l\t" + item.substr(0, item.find('\n')) + "\t" + item.substr(item.find('\n') + 1) + "\n";
	out->push_back('\0');
	return out;
}

CM3D2_EXPORT uint32_t DLL_KAG_GetSerializeDataSize(std::string* serialized) { return uint32_t(serialized->size()); }
CM3D2_EXPORT void DLL_KAG_WriteSerializeData(void* dest, std::string* serialized) { std::memcpy(dest, serialized->data(), serialized->size()); }
CM3D2_EXPORT void DLL_KAG_ReleaseSerializeData(std::string* serialized) { delete serialized; }

CM3D2_EXPORT void DLL_KAG_Deserialize(void* data, const char* serialized)
{
	Scenario* s = Of(data);
	std::vector<std::string> records = cm3d2::Split(serialized, '\n');
	std::vector<std::string> position = cm3d2::Split(records[0], '\t');
	if(position.size() < 4) return;
	if(!position[0].empty()) s->Open(position[0]);
	s->label = position[1];
	s->line = std::atoi(position[2].c_str());
	s->pos = std::strtoul(position[3].c_str(), nullptr, 10);
	s->call_stack.clear();
	s->rcall_stack.clear();
	for(size_t i = 1; i < records.size(); ++i) {
		std::vector<std::string> f = cm3d2::Split(records[i], '\t');
		if(f.size() == 5 && (f[0] == "c" || f[0] == "r")) {
			(f[0] == "c" ? s->call_stack : s->rcall_stack).push_back(Place{f[1], std::atoi(f[3].c_str()), std::strtoul(f[4].c_str(), nullptr, 10), f[2]});
		} else if(f.size() == 3 && f[0] == "l") {
			s->recorded.insert(f[1] + "\n" + f[2]);
		}
	}
}

CM3D2_EXPORT uint64_t DLL_KAG_GetUniqueID(void* data) { return Of(data)->id; }

// Tags handed to a tag callback.
CM3D2_EXPORT int32_t DLL_KAG_TAG_IsValid(Tag* tag, const char* name) { return tag->Find(name) != nullptr; }

CM3D2_EXPORT int32_t DLL_KAG_TAG_GetTagProperty(Tag* tag, const char* name, Variant** var_data)
{
	const std::string* raw = tag->Find(name);
	if(raw == nullptr) return 0;
	if(tag->Evaluate(*raw, *var_data)) return 1;
	char* end = nullptr;
	long long integer = std::strtoll(raw->c_str(), &end, 10);
	bool is_integer = !raw->empty() && *end == 0 && !std::isspace((unsigned char)(*raw)[0]);
	**var_data = is_integer ? Variant::Integer(integer) : Variant::String(*raw);
	return 1;
}

CM3D2_EXPORT uint64_t DLL_KAG_TAG_GetTagKey(Tag* tag) { return cm3d2::Hash(tag->name); }
CM3D2_EXPORT uint64_t DLL_KAG_TAG_GetClassUniqueid(Tag* tag) { return tag->owner->id; }
CM3D2_EXPORT void DLL_KAG_TAG_CreateTagList(Tag*) {}
CM3D2_EXPORT int32_t DLL_KAG_TAG_GetListCount(Tag* tag) { return int32_t(tag->attributes.size()); }

CM3D2_EXPORT void DLL_KAG_TAG_GetListNameAt(Tag* tag, int32_t no, char* dest, int32_t size)
{
	if(no >= 0 && no < int32_t(tag->attributes.size())) cm3d2::WriteText(tag->attributes[no].first, dest, size);
}

CM3D2_EXPORT void DLL_KAG_TAG_GetListElmAt(Tag* tag, int32_t no, char* dest, int32_t size)
{
	if(no >= 0 && no < int32_t(tag->attributes.size())) cm3d2::WriteText(tag->Value(tag->attributes[no].first), dest, size);
}
