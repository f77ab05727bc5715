// Stand-in: the native MSVC STL, OpenCV 2.x, SuperEasyJSON, libsvm and detector functions that the
// err module calls. Their native code is not part of this build and no served package
// provides it for these layouts: the container bookkeeping that has nothing to do in this build
// (_Container_base0) does nothing, the rest reports that the native library is not available.
using System;

internal partial class Module1 {
    private static NotSupportedException NotAvailable(string function) {
        return new NotSupportedException(function + " belongs to the native detector library, which is not part of this build.");
    }

    // std::_Container_base0: swapping and orphaning are no-ops by definition.
    internal static unsafe void ContainerSwapAll(std._Container_base0* left, std._Container_base0* right) {
    }

    internal static unsafe void ContainerOrphanAll(std._Container_base0* container) {
    }

    // cv::fastFree
    internal static unsafe void FastFree(void* memory) {
        // cv::fastFree reads the original block stored just before an aligned fastMalloc pointer
        // and frees that block. This one hands the pointer straight to free, so it only matches
        // memory from this module's malloc.
        free(memory);
    }

    internal static unsafe void FastFree(uint memory) {
        free((int) memory);
    }

    /// <summary>
    /// From here on every function throws NotSupportedException instead of doing its work. The
    /// cv::Mat, std::string, map, vector, streambuf, json and detector operations all fail at the
    /// first call, where the native ones succeed.
    /// </summary>
    internal static unsafe void MatConstruct(cv.Mat* mat, int rows, int cols, int type) { throw NotAvailable("cv::Mat::Mat(rows, cols, type)"); }
    internal static unsafe void MatConstruct(cv.Mat* target, cv.Mat* source) { throw NotAvailable("cv::Mat::Mat(const Mat&)"); }
    internal static unsafe void MatRelease(cv.Mat* mat) { throw NotAvailable("cv::Mat::release"); }
    internal static unsafe void MatConstIteratorSeek(cv.MatConstIterator* iterator, int offset, bool relative) { throw NotAvailable("cv::MatConstIterator::seek"); }
    internal static unsafe void PtrRelease(cv.Ptr* obj) { throw NotAvailable("cv::Ptr::release"); }

    internal static unsafe void StringTidy(std.StdVectorBase* text, bool built, uint newSize) { throw NotAvailable("std::string::_Tidy"); }
    internal static unsafe void StringAssign(std.StdVectorBase* text, std.StdVectorBase* source, uint position, uint count) { throw NotAvailable("std::string::assign"); }
    internal static unsafe int StringCompare(std.basic_string* text, uint position, uint count, sbyte* other, uint otherCount) { throw NotAvailable("std::string::compare"); }
    internal static unsafe void StringAssign(std.basic_string* target, std.basic_string* source) { throw NotAvailable("std::string::assign"); }
    internal static unsafe void MapClear(std.map_string_Value* map) { throw NotAvailable("std::map::clear"); }
    internal static unsafe void TreeCopy(std.map_string_Value* target, std.map_string_Value* source) { throw NotAvailable("std::_Tree::_Copy"); }
    internal static unsafe int TreeBuyHeadNode(std._Tree_val* tree) { throw NotAvailable("std::_Tree::_Buynode0"); }
    internal static unsafe void VectorDestroy(std.vector_Value* vector, int first, int last) { throw NotAvailable("std::vector::_Destroy"); }
    internal static unsafe void VectorCopyConstruct(std.vector_Value* target, std.vector_Value* source) { throw NotAvailable("std::vector::vector(const vector&)"); }
    internal static unsafe void VectorAssign(std.vector_Value* target, std.vector_Value* source) { throw NotAvailable("std::vector::operator="); }
    internal static unsafe void VectorReserve(std.vector_Value* vector, uint count) { throw NotAvailable("std::vector::_Reserve"); }
    internal static unsafe json.Value* UninitializedCopy(json.Value* first, json.Value* last, json.Value* destination, std.allocator_Value* allocator, std._Nonscalar_ptr_iterator_tag category) { throw NotAvailable("std::_Uninitialized_copy"); }
    /// <summary>
    /// Unlike _Container_base0 above, the STL's _Container_base12 keeps iterator bookkeeping, so
    /// orphaning and freeing its proxy are real work there and throw here.
    /// </summary>
    internal static unsafe void ContainerOrphanAll(std._Container_base12* container) { throw NotAvailable("std::_Container_base12::_Orphan_all"); }
    internal static unsafe void ContainerFreeProxy(std._Container_base12* container) { throw NotAvailable("std::_Container_base12::_Free_proxy"); }

    internal static unsafe sbyte* StreambufEback(std.basic_streambuf* buffer) { throw NotAvailable("std::basic_streambuf::eback"); }
    internal static unsafe sbyte* StreambufGptr(std.basic_streambuf* buffer) { throw NotAvailable("std::basic_streambuf::gptr"); }
    internal static unsafe sbyte* StreambufEgptr(std.basic_streambuf* buffer) { throw NotAvailable("std::basic_streambuf::egptr"); }
    internal static unsafe void StreambufGndec(std.basic_streambuf* buffer) { throw NotAvailable("std::basic_streambuf::_Gndec"); }
    internal static unsafe void StreambufSetg(std.basic_streambuf* buffer, sbyte* first, sbyte* next, sbyte* last) { throw NotAvailable("std::basic_streambuf::setg"); }
    internal static unsafe void StreambufInit(std.basic_streambuf* buffer) { throw NotAvailable("std::basic_streambuf::_Init"); }
    internal static unsafe void StreambufInit(std.basic_streambuf* buffer, sbyte** getFirst, sbyte** getNext, int* getCount, sbyte** putFirst, sbyte** putNext, int* putCount) { throw NotAvailable("std::basic_streambuf::_Init"); }
    internal static unsafe std.codecvt* UseFacet(std.locale* locale) { throw NotAvailable("std::use_facet"); }
    internal static unsafe bool CodecvtAlwaysNoconv(std.codecvt_base* converter) { throw NotAvailable("std::codecvt_base::always_noconv"); }
    internal static unsafe void FstreamDestroy(std.basic_fstream* stream) { throw NotAvailable("std::basic_fstream::~basic_fstream"); }
    internal static unsafe void IosDestroy(std.basic_ios* stream) { throw NotAvailable("std::basic_ios::~basic_ios"); }

    internal static unsafe bool ObjectHasKey(json.Object* obj, std.basic_string* key) { throw NotAvailable("json::Object::HasKey"); }
    internal static unsafe void ValueCopyConstruct(json.Value* target, json.Value* source) { throw NotAvailable("json::Value::Value(const Value&)"); }
    internal static unsafe void ObjectCopyConstruct(json.Object* target, json.Object* source) { throw NotAvailable("json::Object::Object(const Object&)"); }

    internal static unsafe void DetectorSettingsCopy(CppDetectorSettings* target, CppDetectorSettings* source) { throw NotAvailable("CppDetectorSettings copy"); }
    internal static unsafe void FaceStructCopy(FaceStruct* target, FaceStruct* source) { throw NotAvailable("FaceStruct copy"); }
    internal static unsafe void FaceStructRelease(FaceStruct* target) { throw NotAvailable("FaceStruct release"); }
    internal static unsafe void FaceDataCopy(FaceData* target, FaceData* source) { throw NotAvailable("FaceData copy"); }
    internal static unsafe void InputDataDetectCopy(DetectMode.InputDataDetect* target, DetectMode.InputDataDetect* source) { throw NotAvailable("InputDataDetect copy"); }
    internal static unsafe void InputDataDetectRelease(DetectMode.InputDataDetect* target) { throw NotAvailable("InputDataDetect release"); }

    /// <summary>
    /// In libsvm this returns the predicted label and fills the decision values; here it throws, so
    /// no prediction is ever made.
    /// </summary>
    internal static unsafe double svm_predict_values(svm_model* model, svm_node* x, double* decisionValues) { throw NotAvailable("svm_predict_values"); }
    internal static unsafe void svm_free_model_content(svm_model* model) { throw NotAvailable("svm_free_model_content"); }
    internal static unsafe void svm_free_model_content(uint model) { throw NotAvailable("svm_free_model_content"); }
}
