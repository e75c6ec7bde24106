// Stand-in for the game's main native library (cm3d2): the script language (DLL_TJSVariant_*,
// DLL_TJS_*, DLL_TJS_ParamAccess_*). The whole language is too big to rebuild, so this is a plain
// interpreter of a small part of it: statements split by ';', `name = expr` and `var name = expr`,
// integer, real and string literals, variables, + - * /, unary minus, parentheses, comparisons,
// and calls of the functions registered from C#. Errors go to the console callback.
#include "common.h"
#include <cmath>
#include <cstdio>
#include <cstdlib>
#include <map>

using cm3d2::Variant;

int64_t Variant::AsInteger() const
{
	if(type == kInteger) return integer;
	if(type == kReal) return int64_t(real);
	if(type == kString) return std::strtoll(text.c_str(), nullptr, 0);
	return 0;
}

double Variant::AsReal() const
{
	if(type == kReal) return real;
	if(type == kString) return std::strtod(text.c_str(), nullptr);
	return double(AsInteger());
}

std::string Variant::AsString() const
{
	if(type == kString) return text;
	if(type == kInteger) return std::to_string(integer);
	if(type == kReal) {
		char buffer[64];
		std::snprintf(buffer, sizeof(buffer), "%.15g", real);
		return buffer;
	}
	return "";
}

namespace {

typedef void (*FunctionCallBack)(void* param_access, Variant* result);
typedef void (*ConsoleCallBack)(const char* utf8_text);

struct Script {
	uint64_t id = cm3d2::NextUniqueId();
	cm3d2::FileSystem* file_system = nullptr;
	ConsoleCallBack console = nullptr;
	std::map<std::string, std::pair<uint64_t, FunctionCallBack>> functions;
	std::map<std::string, Variant> variables;
};

struct ParamAccess {
	std::vector<Variant>* args;
	uint64_t class_id;
	uint64_t name_key;
};

struct ScriptError {
	std::string message;
	size_t pos;
};

class Interpreter {
public:
	Interpreter(Script& script, const std::string& text) : script_(script), text_(text) {}

	Variant Run()
	{
		Variant last;
		for(SkipSpace(); pos_ < text_.size(); SkipSpace()) {
			if(Accept(";")) continue;
			last = Statement();
			SkipSpace();
			if(pos_ < text_.size() && !Accept(";")) Fail("syntax error");
		}
		return last;
	}

	void Fail(const std::string& message) { throw ScriptError{message, pos_}; }

private:
	Variant Statement()
	{
		size_t start = pos_;
		bool declared = Keyword("var");
		std::string name = Identifier();
		SkipSpace();
		if(!name.empty() && text_.compare(pos_, 1, "=") == 0 && text_.compare(pos_, 2, "==") != 0) {
			++pos_;
			return script_.variables[name] = Comparison();
		}
		if(declared) Fail("syntax error");
		pos_ = start;
		return Comparison();
	}

	Variant Comparison()
	{
		Variant left = Additive();
		for(const char* op : {"==", "!=", "<=", ">=", "<", ">"}) {
			if(Accept(op)) {
				Variant right = Additive();
				int order;
				if(left.type == Variant::kString && right.type == Variant::kString) order = left.text.compare(right.text);
				else order = left.AsReal() < right.AsReal() ? -1 : left.AsReal() > right.AsReal() ? 1 : 0;
				std::string o = op;
				bool result = o == "==" ? order == 0 : o == "!=" ? order != 0 : o == "<=" ? order <= 0 : o == ">=" ? order >= 0 : o == "<" ? order < 0 : order > 0;
				return Variant::Integer(result);
			}
		}
		return left;
	}

	Variant Additive()
	{
		Variant left = Term();
		while(true) {
			if(Accept("+")) {
				Variant right = Term();
				if(left.type == Variant::kString || right.type == Variant::kString) left = Variant::String(left.AsString() + right.AsString());
				else left = Arithmetic(left, right, '+');
			} else if(Accept("-")) {
				left = Arithmetic(left, Term(), '-');
			} else {
				return left;
			}
		}
	}

	Variant Term()
	{
		Variant left = Unary();
		while(true) {
			if(Accept("*")) left = Arithmetic(left, Unary(), '*');
			else if(Accept("/")) left = Variant::Real(left.AsReal() / Unary().AsReal());
			else return left;
		}
	}

	static Variant Arithmetic(const Variant& left, const Variant& right, char op)
	{
		if(left.type != Variant::kReal && right.type != Variant::kReal) {
			int64_t a = left.AsInteger(), b = right.AsInteger();
			return Variant::Integer(op == '+' ? a + b : op == '-' ? a - b : a * b);
		}
		double a = left.AsReal(), b = right.AsReal();
		return Variant::Real(op == '+' ? a + b : op == '-' ? a - b : a * b);
	}

	Variant Unary()
	{
		if(Accept("-")) {
			Variant value = Unary();
			return value.type == Variant::kReal ? Variant::Real(-value.real) : Variant::Integer(-value.AsInteger());
		}
		return Primary();
	}

	Variant Primary()
	{
		SkipSpace();
		if(pos_ >= text_.size()) Fail("syntax error");
		char c = text_[pos_];
		if(Accept("(")) {
			Variant value = Comparison();
			if(!Accept(")")) Fail("syntax error");
			return value;
		}
		if(c == '"' || c == '\'') return StringLiteral(c);
		if(std::isdigit((unsigned char)c) || c == '.') {
			char* end;
			const char* start = text_.c_str() + pos_;
			long long integer = std::strtoll(start, &end, 10);
			if(*end == '.' || *end == 'e' || *end == 'E') {
				double real = std::strtod(start, &end);
				pos_ += end - start;
				return Variant::Real(real);
			}
			pos_ += end - start;
			return Variant::Integer(integer);
		}
		size_t name_pos = pos_;
		std::string name = Identifier();
		if(name.empty()) Fail("syntax error");
		if(Accept("(")) return Call(name, name_pos);
		auto it = script_.variables.find(name);
		if(it == script_.variables.end()) {
			pos_ = name_pos;
			Fail("unknown name " + name);
		}
		return it->second;
	}

	Variant Call(const std::string& name, size_t name_pos)
	{
		std::vector<Variant> args;
		if(!Accept(")")) {
			do {
				args.push_back(Comparison());
			} while(Accept(","));
			if(!Accept(")")) Fail("syntax error");
		}
		auto it = script_.functions.find(name);
		if(it == script_.functions.end()) {
			pos_ = name_pos;
			Fail("unknown function " + name);
		}
		ParamAccess access{&args, script_.id, it->second.first};
		Variant result;
		it->second.second(&access, &result);
		return result;
	}

	Variant StringLiteral(char quote)
	{
		std::string value;
		for(++pos_; pos_ < text_.size() && text_[pos_] != quote; ++pos_) {
			if(text_[pos_] == '\\' && pos_ + 1 < text_.size()) {
				char e = text_[++pos_];
				value += e == 'n' ? '\n' : e == 't' ? '\t' : e;
			} else {
				value += text_[pos_];
			}
		}
		if(pos_ >= text_.size()) Fail("unterminated string");
		++pos_;
		return Variant::String(value);
	}

	std::string Identifier()
	{
		SkipSpace();
		size_t start = pos_;
		while(pos_ < text_.size() && (std::isalnum((unsigned char)text_[pos_]) || text_[pos_] == '_' || (unsigned char)text_[pos_] >= 0x80)) ++pos_;
		if(start < pos_ && std::isdigit((unsigned char)text_[start])) pos_ = start;
		return text_.substr(start, pos_ - start);
	}

	bool Keyword(const char* word)
	{
		size_t start = pos_;
		if(Identifier() == word) return true;
		pos_ = start;
		return false;
	}

	bool Accept(const char* token)
	{
		SkipSpace();
		size_t size = std::strlen(token);
		if(text_.compare(pos_, size, token) != 0) return false;
		pos_ += size;
		return true;
	}

	void SkipSpace()
	{
		while(pos_ < text_.size() && std::isspace((unsigned char)text_[pos_])) ++pos_;
	}

	Script& script_;
	const std::string& text_;
	size_t pos_ = 0;
};

}

cm3d2::FileSystem* cm3d2::TjsFileSystem(void* script) { return static_cast<Script*>(script)->file_system; }

bool cm3d2::TjsEval(void* script_ptr, const std::string& text, Variant* result)
{
	Script* script = static_cast<Script*>(script_ptr);
	try {
		Variant value = Interpreter(*script, text).Run();
		if(result != nullptr) *result = value;
		return true;
	} catch(const ScriptError& error) {
		size_t line = 1 + std::count(text.begin(), text.begin() + std::min(error.pos, text.size()), '\n');
		size_t line_start = text.rfind('\n', error.pos == 0 ? 0 : error.pos - 1);
		size_t column = error.pos - (line_start == std::string::npos || error.pos == 0 ? 0 : line_start + 1) + 1;
		std::string message = "スクリプト例外: " + error.message + " (" + std::to_string(line) + ":" + std::to_string(column) + ")";
		if(script->console != nullptr) script->console(message.c_str());
		return false;
	}
}

// Variants.
CM3D2_EXPORT void DLL_TJSVariant_Create(Variant** data) { *data = new Variant(); }
CM3D2_EXPORT void DLL_TJSVariant_Reference(Variant** data, Variant* ref_ptr) { *data = ref_ptr; }
CM3D2_EXPORT void DLL_TJSVariant_Delete(Variant** data)
{
	delete *data;
	*data = nullptr;
}
CM3D2_EXPORT void DLL_TJSVariant_Clear(Variant** data) { **data = Variant(); }
CM3D2_EXPORT int32_t DLL_TJSVariant_GetType(Variant** data) { return (*data)->type; }
CM3D2_EXPORT int32_t DLL_TJSVariant_AsInteger(Variant** data) { return int32_t((*data)->AsInteger()); }
CM3D2_EXPORT float DLL_TJSVariant_AsReal(Variant** data) { return float((*data)->AsReal()); }
CM3D2_EXPORT void DLL_TJSVariant_AsString(Variant** data, char* dest, int32_t dest_buff_size)
{
	cm3d2::WriteText((*data)->AsString(), dest, dest_buff_size);
}
CM3D2_EXPORT void DLL_TJSVariant_SetInteger(Variant** data, int32_t value) { **data = Variant::Integer(value); }
CM3D2_EXPORT void DLL_TJSVariant_SetReal(Variant** data, float value) { **data = Variant::Real(value); }
CM3D2_EXPORT void DLL_TJSVariant_SetString(Variant** data, const char* value) { **data = Variant::String(value); }

// Script objects.
CM3D2_EXPORT void DLL_TJS_CreateTjsScriptClass(cm3d2::FileSystem* file_system, Script** data)
{
	*data = new Script();
	(*data)->file_system = file_system;
}

CM3D2_EXPORT void DLL_TJS_CreateTjsConsoleClass(Script** data, ConsoleCallBack callback) { (*data)->console = callback; }

CM3D2_EXPORT void DLL_TJS_DeleteTjsScriptClass(Script** data)
{
	delete *data;
	*data = nullptr;
}

CM3D2_EXPORT void DLL_TJS_ExecScript(Script** data, const char* text, Variant* result) { cm3d2::TjsEval(*data, text, result); }
CM3D2_EXPORT void DLL_TJS_EvalScript(Script** data, const char* text, Variant* result) { cm3d2::TjsEval(*data, text, result); }

CM3D2_EXPORT void DLL_TJS_ExecScriptFile(Script** data, cm3d2::File* file, Variant* result)
{
	if(file != nullptr) cm3d2::TjsEval(*data, file->Text(), result);
}

CM3D2_EXPORT void DLL_TJS_EvalScriptFile(Script** data, cm3d2::File* file, Variant* result)
{
	DLL_TJS_ExecScriptFile(data, file, result);
}

CM3D2_EXPORT uint64_t DLL_TJS_AddMemberFunction(Script** data, const char* name, FunctionCallBack callback)
{
	uint64_t key = cm3d2::Hash(name);
	(*data)->functions[name] = {key, callback};
	return key;
}

CM3D2_EXPORT uint64_t DLL_TJS_GetUniqueID(Script** data) { return (*data)->id; }

// Arguments of a registered function's call.
CM3D2_EXPORT int32_t DLL_TJS_ParamAccess_Size(ParamAccess* access) { return int32_t(access->args->size()); }
CM3D2_EXPORT Variant* DLL_TJS_ParamAccess_At(ParamAccess* access, int32_t num) { return &access->args->at(num); }
CM3D2_EXPORT uint64_t DLL_TJS_ParamAccess_GetClassUniqueId(ParamAccess* access) { return access->class_id; }
CM3D2_EXPORT uint64_t DLL_TJS_ParamAccess_GetNameKey(ParamAccess* access) { return access->name_key; }
