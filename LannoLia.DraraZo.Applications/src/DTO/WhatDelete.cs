/*
 * Chooses a delete target: media or private items, by id or by path.
 */
namespace LannoLia.DraraZo.Applications.DTO
{
    public enum WhatDelete
    {
        MediaById,
        MediaByPath,
        PrivateById,
        PrivateByPath
    }
}
