// Stand-in for the game's main native library (cm3d2): the CSV parser (DLL_CSV_*). Cells keep
// the file's bytes as they are (the project's CSV text is CP932).
#include "common.h"
#include <cstdlib>

namespace {
struct CsvParser {
	bool valid = false;
	std::vector<std::vector<std::string>> rows;

	const std::string* Cell(int32_t x, int32_t y) const
	{
		if(y < 0 || y >= int32_t(rows.size()) || x < 0 || x >= int32_t(rows[y].size())) return nullptr;
		return &rows[y][x];
	}

	// Rows end at LF or CRLF, cells are split at commas; a cell in double quotes may hold commas,
	// line breaks and "" for a quote. An empty file is not valid.
	void Parse(const std::string& text)
	{
		rows.clear();
		std::vector<std::string> row;
		std::string cell;
		bool quoted = false;
		bool row_started = false;
		for(size_t i = 0; i < text.size(); ++i) {
			char c = text[i];
			if(quoted) {
				if(c != '"') cell += c;
				else if(i + 1 < text.size() && text[i + 1] == '"') cell += text[++i];
				else quoted = false;
				continue;
			}
			if(c == '"') {
				quoted = true;
			} else if(c == ',') {
				row.push_back(cell);
				cell.clear();
			} else if(c == '\n' || (c == '\r' && i + 1 < text.size() && text[i + 1] == '\n')) {
				if(c == '\r') ++i;
				row.push_back(cell);
				rows.push_back(row);
				row.clear();
				cell.clear();
				row_started = false;
				continue;
			} else {
				cell += c;
			}
			row_started = true;
		}
		if(row_started) {
			row.push_back(cell);
			rows.push_back(row);
		}
		valid = !text.empty();
	}
};

CsvParser* Parser(void* ptr) { return static_cast<CsvParser*>(ptr); }

const std::string& CellText(void* ptr, int32_t x, int32_t y)
{
	static const std::string empty;
	const std::string* cell = Parser(ptr)->Cell(x, y);
	return cell != nullptr ? *cell : empty;
}
}

CM3D2_EXPORT void* DLL_CSV_CreateCsvParser() { return new CsvParser(); }

CM3D2_EXPORT void DLL_CSV_DeleteCsvParser(void* ptr) { delete Parser(ptr); }

CM3D2_EXPORT int32_t DLL_CSV_Open(void* ptr, cm3d2::File* file)
{
	if(file == nullptr) return 0;
	Parser(ptr)->Parse(file->Text());
	return 1;
}

CM3D2_EXPORT void DLL_CSV_GetCellAsBinary(void* ptr, int32_t x, int32_t y, void* dest, int32_t dest_buff_size)
{
	const std::string& text = CellText(ptr, x, y);
	std::memcpy(dest, text.data(), std::min<size_t>(text.size(), std::max(0, dest_buff_size)));
}

CM3D2_EXPORT void DLL_CSV_GetCellAsString(void* ptr, int32_t x, int32_t y, char* dest, int32_t dest_buff_size)
{
	cm3d2::WriteText(CellText(ptr, x, y), dest, dest_buff_size);
}

CM3D2_EXPORT int32_t DLL_CSV_GetCellAsInteger(void* ptr, int32_t x, int32_t y)
{
	return int32_t(std::strtol(CellText(ptr, x, y).c_str(), nullptr, 10));
}

CM3D2_EXPORT float DLL_CSV_GetCellAsReal(void* ptr, int32_t x, int32_t y)
{
	return std::strtof(CellText(ptr, x, y).c_str(), nullptr);
}

CM3D2_EXPORT int32_t DLL_CSV_GetCellBool(void* ptr, int32_t x, int32_t y)
{
	const std::string& text = CellText(ptr, x, y);
	return cm3d2::Lower(text) == "true" || std::strtod(text.c_str(), nullptr) != 0;
}

CM3D2_EXPORT int32_t DLL_CSV_GetDataSizeBinary(void* ptr, int32_t x, int32_t y)
{
	const std::string* cell = Parser(ptr)->Cell(x, y);
	return cell != nullptr ? int32_t(cell->size()) : 0;
}

CM3D2_EXPORT int32_t DLL_CSV_GetDataSizeString(void* ptr, int32_t x, int32_t y)
{
	const std::string* cell = Parser(ptr)->Cell(x, y);
	return cell != nullptr ? int32_t(cell->size()) + 1 : 0;
}

CM3D2_EXPORT int32_t DLL_CSV_IsCellToExistData(void* ptr, int32_t x, int32_t y)
{
	const std::string* cell = Parser(ptr)->Cell(x, y);
	return cell != nullptr && !cell->empty();
}

CM3D2_EXPORT int32_t DLL_CSV_IsValid(void* ptr) { return Parser(ptr)->valid; }

CM3D2_EXPORT int32_t DLL_CSV_GetMaxCellX(void* ptr)
{
	size_t widest = 0;
	for(auto& row : Parser(ptr)->rows) widest = std::max(widest, row.size());
	return int32_t(widest);
}

CM3D2_EXPORT int32_t DLL_CSV_GetMaxCellY(void* ptr) { return int32_t(Parser(ptr)->rows.size()); }
