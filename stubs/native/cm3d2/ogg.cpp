// Stand-in for the game's main native library (cm3d2): OGG Vorbis sound (DLL_OGG_*), decoded
// with libvorbisfile from a file read through the wide file system.
#include "common.h"
#include <vorbis/vorbisfile.h>

namespace {

struct SoundReader {
	cm3d2::FileSystem* file_system = nullptr;
	cm3d2::File* file = nullptr;
	OggVorbis_File vorbis;
	bool open = false;
	int channels = 0;

	void Close()
	{
		if(open) ov_clear(&vorbis);
		open = false;
		delete file;
		file = nullptr;
	}
};

size_t ReadCallBack(void* dest, size_t size, size_t count, void* source)
{
	cm3d2::File* file = static_cast<cm3d2::File*>(source);
	size_t bytes = std::min<size_t>(size * count, file->bytes.size() - size_t(file->pos));
	std::memcpy(dest, file->bytes.data() + file->pos, bytes);
	file->pos += bytes;
	return size == 0 ? 0 : bytes / size;
}

int SeekCallBack(void* source, ogg_int64_t offset, int whence)
{
	cm3d2::File* file = static_cast<cm3d2::File*>(source);
	int64_t base = whence == SEEK_SET ? 0 : whence == SEEK_CUR ? file->pos : int64_t(file->bytes.size());
	if(base + offset < 0 || base + offset > int64_t(file->bytes.size())) return -1;
	file->pos = base + offset;
	return 0;
}

long TellCallBack(void* source) { return long(static_cast<cm3d2::File*>(source)->pos); }

SoundReader* Of(void* data) { return *static_cast<SoundReader**>(data); }

}

CM3D2_EXPORT void DLL_OGG_CreateSoundReaderOGG(cm3d2::FileSystem* file_system, SoundReader** dest)
{
	*dest = new SoundReader();
	(*dest)->file_system = file_system;
}

CM3D2_EXPORT void DLL_OGG_DeleteSoundReaderOGG(SoundReader** data)
{
	(*data)->Close();
	delete *data;
	*data = nullptr;
}

CM3D2_EXPORT int32_t DLL_OGG_IsOpenFile(void* data) { return Of(data)->open; }

CM3D2_EXPORT void DLL_OGG_OpenFile(void* data, const char* file_name)
{
	SoundReader* reader = Of(data);
	reader->Close();
	reader->file = reader->file_system->Open(file_name);
	if(reader->file == nullptr) return;
	ov_callbacks callbacks{ReadCallBack, SeekCallBack, nullptr, TellCallBack};
	reader->open = ov_open_callbacks(reader->file, &reader->vorbis, nullptr, 0, callbacks) == 0;
	if(!reader->open) {
		reader->Close();
		return;
	}
	reader->channels = ov_info(&reader->vorbis, -1)->channels;
}

CM3D2_EXPORT void DLL_OGG_CloseFile(void* data) { Of(data)->Close(); }

// 16-bit little-endian PCM bytes; returns the bytes written.
CM3D2_EXPORT uint32_t DLL_OGG_Read(void* data, char* dest, uint32_t read_size)
{
	SoundReader* reader = Of(data);
	uint32_t done = 0;
	int section = 0;
	while(reader->open && done < read_size) {
		long got = ov_read(&reader->vorbis, dest + done, int(read_size - done), 0, 2, 1, &section);
		if(got <= 0) break;
		done += uint32_t(got);
	}
	return done;
}

// Exactly sample_num interleaved floats in -1..1, zeros past the end.
CM3D2_EXPORT void DLL_OGG_ReadUnity(void* data, float* dest, uint32_t sample_num)
{
	SoundReader* reader = Of(data);
	uint32_t done = 0;
	int section = 0;
	while(reader->open && done < sample_num) {
		float** pcm = nullptr;
		long frames = ov_read_float(&reader->vorbis, &pcm, int((sample_num - done) / reader->channels), &section);
		if(frames <= 0) break;
		for(long f = 0; f < frames; ++f) {
			for(int c = 0; c < reader->channels; ++c) dest[done++] = pcm[c][f];
		}
	}
	std::fill(dest + done, dest + sample_num, 0.0f);
}

CM3D2_EXPORT void DLL_OGG_SeekSample(void* data, uint32_t position, int32_t absolute_move)
{
	SoundReader* reader = Of(data);
	if(!reader->open) return;
	ogg_int64_t target = absolute_move ? ogg_int64_t(position) : ov_pcm_tell(&reader->vorbis) + position;
	ov_pcm_seek(&reader->vorbis, std::min<ogg_int64_t>(target, ov_pcm_total(&reader->vorbis, -1)));
}

CM3D2_EXPORT int32_t DLL_OGG_GetChannels(void* data) { return Of(data)->open ? Of(data)->channels : 0; }
CM3D2_EXPORT int32_t DLL_OGG_GetSampleRate(void* data) { return Of(data)->open ? int32_t(ov_info(&Of(data)->vorbis, -1)->rate) : 0; }
CM3D2_EXPORT int32_t DLL_OGG_GetSampleBit(void* data) { return Of(data)->open ? 16 : 0; }
CM3D2_EXPORT uint32_t DLL_OGG_GetTotalSampleLengs(void* data) { return Of(data)->open ? uint32_t(ov_pcm_total(&Of(data)->vorbis, -1)) : 0; }
