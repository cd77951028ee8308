/*
 * Retargets Spine region and mesh attachments to a material derived from a prototype, while
 * keeping the texture of the material the attachment was first drawn with. The first time an
 * attachment is seen, its atlas region is recorded. Later calls therefore always convert from that
 * original region rather than from an earlier converted one. Converted materials come from a cache
 * keyed by the original material's instance ID.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using UnityEngine;
using Spine;

namespace Assets.Code.Spine
{
    public class SpineAttachmentMaterial
    {
        private static readonly MaterialCache<int> matCache =
            new MaterialCache<int>((mat, _) => { });

        private static readonly Dictionary<Attachment, AtlasRegion>
            originalAttachmentRegions = new Dictionary<Attachment, AtlasRegion>();

        public static void attachmentUpdateMaterial(Attachment attachment, Material materialPrototype)
        {
            if (!originalAttachmentRegions.ContainsKey(attachment))
            {
                // Attachments of any other type are recorded with a null region and skipped on
                // this and every later call.
                originalAttachmentRegions.Add(attachment, attachmentGetAtlasRegion(attachment));
            }

            var originalRegion = originalAttachmentRegions[attachment];
            if (originalRegion == null) return;

            attachmentSetAtlasRegion(attachment, convertRegion(originalRegion, materialPrototype));
        }


        public static AtlasRegion convertRegion(AtlasRegion originalRegion, Material materialPrototype)
        {
            var newMaterial = convertMaterial((Material)originalRegion.page.rendererObject, materialPrototype);

            // The new region carries only the page's renderer object; all other region fields keep
            // their defaults.
            return new AtlasRegion {page = new AtlasPage {rendererObject = newMaterial}};
        }

        public static Material convertMaterial(Material originalMaterial, Material materialPrototype)
        {
            var oid = originalMaterial.GetInstanceID();

            var mat = matCache.add(materialPrototype, oid);
            // The texture is copied on every call after the cache lookup, so the returned material
            // always shows the original's main texture.
            mat.mainTexture = originalMaterial.mainTexture;

            return mat;
        }

        /// <summary>
        /// Returns null for a null attachment or for any type other than region or mesh.
        /// </summary>
        private static AtlasRegion attachmentGetAtlasRegion(Attachment attachment)
        {
            if (attachment == null) return null;

            if (attachment is RegionAttachment)
            {
                var att = (RegionAttachment)attachment;
                return (AtlasRegion)att.RendererObject;
            }
            if (attachment is MeshAttachment)
            {
                var att = (MeshAttachment)attachment;
                return (AtlasRegion)att.RendererObject;
            }
            return null;
        }

        private static void attachmentSetAtlasRegion(Attachment attachment, AtlasRegion region)
        {
            if (attachment == null) return;

            if (attachment is RegionAttachment)
            {
                var att = (RegionAttachment)attachment;
                att.RendererObject = region;
                return;
            }
            if (attachment is MeshAttachment)
            {
                var att = (MeshAttachment)attachment;
                att.RendererObject = region;
                return;
            }
        }
    }
}
