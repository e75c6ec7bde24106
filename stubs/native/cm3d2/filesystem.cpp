// Stand-in for the game's main native library (cm3d2): files (DLL_File_*), the folder and archive
// file systems (DLL_FileSystem_*) and the delegate file system (DLL_FileSystemDelegate_*).
// Archives are plain zip files read with libzip; nothing is decrypted.
#include "common.h"
#include <zip.h>
#include <filesystem>
#include <fstream>
#include <functional>
#include <map>
#include <memory>

namespace fs = std::filesystem;
using cm3d2::File;
using cm3d2::Lower;

namespace {

std::string Normalize(std::string path)
{
	std::replace(path.begin(), path.end(), '\\', '/');
	while(!path.empty() && path.front() == '/') path.erase(path.begin());
	while(!path.empty() && path.back() == '/') path.pop_back();
	return path;
}

std::string Parent(const std::string& path)
{
	size_t slash = path.rfind('/');
	return slash == std::string::npos ? std::string() : path.substr(0, slash);
}

std::string BareName(const std::string& path) { return path.substr(path.rfind('/') + 1); }

// The folder and archive file systems: an index of the files and folders of every root, keyed by
// the lower-cased path relative to its root. A root added later wins over an earlier one.
class IndexedFileSystem : public cm3d2::FileSystem {
public:
	struct Entry {
		std::string path;
		std::function<bool(std::vector<uint8_t>&)> load;
	};

	std::string base_directory;

	bool SetBaseDirectory(const std::string& path)
	{
		if(!fs::is_directory(path)) return false;
		base_directory = path;
		return true;
	}

	std::string FromBase(const std::string& path) const
	{
		std::string native = path;
		std::replace(native.begin(), native.end(), '\\', '/');
		return base_directory.empty() || fs::path(native).is_absolute() ? native : base_directory + "/" + native;
	}

	void AddFolderEntry(std::string path)
	{
		for(; !path.empty(); path = Parent(path)) folders_[Lower(path)] = path;
	}

	void AddFileEntry(const std::string& path, std::function<bool(std::vector<uint8_t>&)> load)
	{
		files_[Lower(path)] = Entry{path, std::move(load)};
		AddFolderEntry(Parent(path));
	}

	bool AddAutoPath(const std::string& folder)
	{
		std::string key = Lower(Normalize(folder));
		if(!key.empty() && folders_.count(key) == 0) return false;
		for(auto& file : files_) {
			if(key.empty() || file.first.compare(0, key.size() + 1, key + "/") == 0) {
				auto_paths_[BareName(file.first)] = file.first;
			}
		}
		return true;
	}

	const Entry* Find(const std::string& name) const
	{
		std::string key = Lower(Normalize(name));
		auto it = files_.find(key);
		if(it == files_.end() && key.find('/') == std::string::npos) {
			auto automatic = auto_paths_.find(key);
			if(automatic != auto_paths_.end()) it = files_.find(automatic->second);
		}
		return it == files_.end() ? nullptr : &it->second;
	}

	bool Exists(const std::string& name) override { return Find(name) != nullptr; }

	File* Open(const std::string& name) override
	{
		const Entry* entry = Find(name);
		std::unique_ptr<File> file(new File());
		if(entry == nullptr || !entry->load(file->bytes)) return nullptr;
		return file.release();
	}

	// type: 0 folders directly under path, 1 every folder below it, 2 files directly under it,
	// 3 every file below it.
	std::vector<std::string> List(const std::string& path, int type) const
	{
		std::string key = Lower(Normalize(path));
		std::vector<std::string> list;
		for(auto& item : type < 2 ? folders_ : FilePaths()) {
			bool below = key.empty() || item.first.compare(0, key.size() + 1, key + "/") == 0;
			if(below && (type % 2 == 1 || Lower(Parent(item.first)) == key)) list.push_back(item.second);
		}
		return list;
	}

	std::vector<std::string> ExtensionList(const std::string& extension) override
	{
		std::string suffix = "." + Lower(extension);
		std::vector<std::string> list;
		for(auto& file : files_) {
			if(file.first.size() > suffix.size() && file.first.compare(file.first.size() - suffix.size(), suffix.size(), suffix) == 0) {
				list.push_back(file.second.path);
			}
		}
		return list;
	}

private:
	std::map<std::string, std::string> FilePaths() const
	{
		std::map<std::string, std::string> paths;
		for(auto& file : files_) paths[file.first] = file.second.path;
		return paths;
	}

	std::map<std::string, Entry> files_;
	std::map<std::string, std::string> folders_;
	std::map<std::string, std::string> auto_paths_;
};

class FolderFileSystem : public IndexedFileSystem {
public:
	bool AddFolder(const std::string& path)
	{
		fs::path root = FromBase(path);
		if(!fs::is_directory(root)) return false;
		for(auto& item : fs::recursive_directory_iterator(root)) {
			std::string relative = fs::relative(item.path(), root).generic_string();
			if(item.is_directory()) {
				AddFolderEntry(relative);
			} else if(item.is_regular_file()) {
				std::string real = item.path().string();
				AddFileEntry(relative, [real](std::vector<uint8_t>& bytes) {
					std::ifstream in(real, std::ios::binary);
					bytes.assign(std::istreambuf_iterator<char>(in), std::istreambuf_iterator<char>());
					return bool(in.good() || in.eof());
				});
			}
		}
		return true;
	}
};

// Folders that AddArchive searches first for an archive of the same file name; process-wide.
std::vector<std::string> patch_preferred_directories;

class ArchiveFileSystem : public IndexedFileSystem {
public:
	~ArchiveFileSystem()
	{
		for(zip_t* archive : archives_) zip_close(archive);
	}

	bool AddArchive(const std::string& path)
	{
		std::string chosen = FromBase(path);
		for(auto& directory : patch_preferred_directories) {
			fs::path preferred = fs::path(directory) / fs::path(chosen).filename();
			if(fs::is_regular_file(preferred)) {
				chosen = preferred.string();
				break;
			}
		}
		int error = 0;
		zip_t* archive = zip_open(chosen.c_str(), ZIP_RDONLY, &error);
		if(archive == nullptr) return false;
		archives_.push_back(archive);
		zip_int64_t count = zip_get_num_entries(archive, 0);
		for(zip_int64_t i = 0; i < count; ++i) {
			zip_stat_t stat;
			if(zip_stat_index(archive, i, 0, &stat) != 0) continue;
			std::string raw = stat.name;
			std::string name = Normalize(raw);
			if(!raw.empty() && raw.back() == '/') {
				AddFolderEntry(name);
				continue;
			}
			zip_uint64_t size = stat.size;
			AddFileEntry(name, [archive, i, size](std::vector<uint8_t>& bytes) {
				zip_file_t* file = zip_fopen_index(archive, i, 0);
				if(file == nullptr) return false;
				bytes.resize(size);
				zip_int64_t read = zip_fread(file, bytes.data(), size);
				zip_fclose(file);
				return read == zip_int64_t(size);
			});
		}
		return true;
	}

private:
	std::vector<zip_t*> archives_;
};

typedef int32_t (*IsExistentCallBack)(int32_t managed_id, const char* utf8_str);
typedef int32_t (*MallocFileCallBack)(int32_t managed_id, const char* utf8_str);
typedef void (*CreateFileCallBack)(int32_t managed_id, const char* utf8_str, void* buff);

// Files served by C# callbacks.
class DelegateFileSystem : public cm3d2::FileSystem {
public:
	int32_t managed_id = 0;
	IsExistentCallBack is_existent = nullptr;
	MallocFileCallBack malloc_file = nullptr;
	CreateFileCallBack create_file = nullptr;
	std::string test_text;

	bool Exists(const std::string& name) override
	{
		return is_existent != nullptr && is_existent(managed_id, name.c_str()) != 0;
	}

	File* Open(const std::string& name) override
	{
		if(!Exists(name) || malloc_file == nullptr || create_file == nullptr) return nullptr;
		File* file = new File();
		file->bytes.resize(std::max<int32_t>(0, malloc_file(managed_id, name.c_str())));
		file->bytes.reserve(1); // the callback gets a buffer that is not null, also for an empty file
		create_file(managed_id, name.c_str(), file->bytes.data());
		return file;
	}

	std::vector<std::string> ExtensionList(const std::string&) override { return {}; }
};

}

struct FileSystemData {
	IndexedFileSystem* object_pointer;
	int32_t type;
};
struct FileData {
	File* object_pointer;
};
struct ListData {
	int32_t size;
	std::vector<std::string>* data;
};

// Files.
CM3D2_EXPORT int32_t DLL_File_IsValid(FileData* data) { return data->object_pointer != nullptr; }

CM3D2_EXPORT int32_t DLL_File_SetSeek(FileData* data, int64_t seek, int32_t absolute_move)
{
	File* file = data->object_pointer;
	if(file == nullptr) return 0;
	int64_t pos = absolute_move ? seek : file->pos + seek;
	file->pos = std::clamp<int64_t>(pos, 0, int64_t(file->bytes.size()));
	return pos == file->pos;
}

CM3D2_EXPORT int64_t DLL_File_Read(FileData* data, void* dest, int64_t read_size)
{
	File* file = data->object_pointer;
	if(file == nullptr || read_size <= 0) return 0;
	int64_t count = std::min<int64_t>(read_size, int64_t(file->bytes.size()) - file->pos);
	std::memcpy(dest, file->bytes.data() + file->pos, count);
	file->pos += count;
	return count;
}

CM3D2_EXPORT int64_t DLL_File_GetTell(FileData* data) { return data->object_pointer ? data->object_pointer->pos : 0; }

CM3D2_EXPORT int64_t DLL_File_GetSize(FileData* data) { return data->object_pointer ? int64_t(data->object_pointer->bytes.size()) : 0; }

CM3D2_EXPORT void DLL_File_CloseFile(FileData* data)
{
	delete data->object_pointer;
	data->object_pointer = nullptr;
}

// Folder and archive file systems.
CM3D2_EXPORT void DLL_FileSystem_CreateFileSystemWindows(FileSystemData* data)
{
	data->object_pointer = new FolderFileSystem();
	data->type = 0;
}

CM3D2_EXPORT void DLL_FileSystem_CreateFileSystemArchive(FileSystemData* data)
{
	data->object_pointer = new ArchiveFileSystem();
	data->type = 1;
}

CM3D2_EXPORT int32_t DLL_FileSystem_SetBaseDirectory(FileSystemData* data, const char* path)
{
	return data->object_pointer->SetBaseDirectory(path);
}

CM3D2_EXPORT int32_t DLL_FileSystem_AddFolder(FileSystemData* data, const char* path)
{
	return data->type == 0 && static_cast<FolderFileSystem*>(data->object_pointer)->AddFolder(path);
}

CM3D2_EXPORT int32_t DLL_FileSystem_AddArchive(FileSystemData* data, const char* path)
{
	return data->type == 1 && static_cast<ArchiveFileSystem*>(data->object_pointer)->AddArchive(path);
}

CM3D2_EXPORT int32_t DLL_FileSystem_AddAutoPath(FileSystemData* data, const char* path)
{
	return data->object_pointer->AddAutoPath(path);
}

CM3D2_EXPORT void DLL_FileSystem_AddAutoPathForAllFolder(FileSystemData* data) { data->object_pointer->AddAutoPath(""); }

CM3D2_EXPORT void DLL_FileSystem_AddPatchDecryptPreferredSearchDirectory(const char* path)
{
	patch_preferred_directories.push_back(path);
}

CM3D2_EXPORT void DLL_FileSystem_ClearPatchDecryptPreferredSearchDirectory() { patch_preferred_directories.clear(); }

CM3D2_EXPORT void DLL_FileSystem_CreateList(FileSystemData* data, const char* folder_path, int32_t list_type, ListData* dest)
{
	dest->data = new std::vector<std::string>(data->object_pointer->List(folder_path, list_type));
	dest->size = int32_t(dest->data->size());
}

CM3D2_EXPORT void DLL_FileSystem_CreateExtensionList(FileSystemData* data, const char* extension, ListData* dest)
{
	dest->data = new std::vector<std::string>(data->object_pointer->ExtensionList(extension));
	dest->size = int32_t(dest->data->size());
}

CM3D2_EXPORT int32_t DLL_FileSystem_AtList(ListData* list, int32_t at_num, char* dest, int32_t dest_buff_size)
{
	if(list->data == nullptr || at_num < 0 || at_num >= list->size) return 0;
	return cm3d2::WriteText((*list->data)[at_num], dest, dest_buff_size);
}

CM3D2_EXPORT void DLL_FileSystem_DeleteList(ListData* list)
{
	delete list->data;
	list->data = nullptr;
	list->size = 0;
}

CM3D2_EXPORT int32_t DLL_FileSystem_GetFile(FileSystemData* data, const char* name, FileData* dest)
{
	dest->object_pointer = data->object_pointer->Open(name);
	return dest->object_pointer != nullptr;
}

CM3D2_EXPORT int32_t DLL_FileSystem_IsValid(FileSystemData* data) { return data->object_pointer != nullptr; }

CM3D2_EXPORT int32_t DLL_FileSystem_IsExistentFile(FileSystemData* data, const char* name)
{
	return data->object_pointer->Exists(name);
}

CM3D2_EXPORT void DLL_FileSystem_DeleteFileSystem(FileSystemData* data)
{
	delete data->object_pointer;
	data->object_pointer = nullptr;
}

CM3D2_EXPORT cm3d2::FileSystem* DLL_FileSystem_GetInterfaceFileSystemWidePointer(FileSystemData* data)
{
	return data->object_pointer;
}

// Delegate file system.
struct DelegateData {
	DelegateFileSystem* object_ptr;
};

CM3D2_EXPORT void DLL_FileSystemDelegate_Create(DelegateData* data, int32_t managed_id)
{
	data->object_ptr = new DelegateFileSystem();
	data->object_ptr->managed_id = managed_id;
}

CM3D2_EXPORT void DLL_FileSystemDelegate_Delete(DelegateData* data)
{
	delete data->object_ptr;
	data->object_ptr = nullptr;
}

CM3D2_EXPORT void DLL_FileSystemDelegate_CreateFile(DelegateData* data, FileData* file_data, const char* path)
{
	file_data->object_pointer = data->object_ptr->Open(path);
}

CM3D2_EXPORT void DLL_FileSystemDelegate_DeleteFile(FileData* file_data)
{
	delete file_data->object_pointer;
	file_data->object_pointer = nullptr;
}

CM3D2_EXPORT void DLL_FileSystemDelegate_SetCallBackForIsExistent(DelegateData* data, IsExistentCallBack callback)
{
	data->object_ptr->is_existent = callback;
}

CM3D2_EXPORT void DLL_FileSystemDelegate_SetCallBackForMallocFile(DelegateData* data, MallocFileCallBack callback)
{
	data->object_ptr->malloc_file = callback;
}

CM3D2_EXPORT void DLL_FileSystemDelegate_SetCallBackForCreateFile(DelegateData* data, CreateFileCallBack callback)
{
	data->object_ptr->create_file = callback;
}

CM3D2_EXPORT const char* DLL_FileSystemDelegate_Test(DelegateData* data, const char* str)
{
	std::unique_ptr<File> file(data->object_ptr->Open(str));
	if(file == nullptr) return nullptr;
	data->object_ptr->test_text = file->Text();
	return data->object_ptr->test_text.c_str();
}
