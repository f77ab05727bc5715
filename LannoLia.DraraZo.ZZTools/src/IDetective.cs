using System.Collections.Generic;

namespace LannoLia.DraraZo.ZZTools
{
    /// <summary>
    /// The work that looks into the pictures themselves: duplicates by content, and faces, pets
    /// and persons.
    /// </summary>
    public interface IDetective
    {
        void AddTaskDuplicateMedia();
        void AddTaskGetDuplicateMedia();
        void AddTaskDetectFacePetsScene(string path, int mediaId);
        void AddTaskFaceModelsTraining(List<string> faceIdStrings, int tagId);
    }
}
