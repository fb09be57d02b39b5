/*
 * Applies a character's data (texture, mesh and effects) to a renderer and mesh filter. In player
 * mode the texture goes onto the shared material. Otherwise a disabled material can be swapped in,
 * and Enable later restores the saved one. With pfx set, it also creates a trail effect parented
 * to the character, and it sizes and preloads the bounce effect pool.
 */
using UnityEngine;

public class Character : MonoBehaviour
{
	// Some constants
	private const int BOUNCE_POOL_SIZE = 20;
	private const int TRAIL_POOL_SIZE = 3;

    public bool pfx = false;
    public bool isPlayer = false;
    public Renderer renderer;
    public MeshFilter meshFilter;
    public CharacterManager.CharacterData Data { get; set; }
    public Vector3 OriginalScale { get; set; }
    private GameObject pfxInstance;
    private Material enabledMaterial;

    void Awake()
    {
        // Captured once in Awake, before any character mesh is applied.
        OriginalScale = meshFilter.transform.localScale;
    }

    void OnEnable()
    {
        // Only player characters refresh on enable, and only when data is set and its store ID is
        // owned.
        if (isPlayer)
        {
            if (Data != null)
            {
                if (CharacterManager.IsOwned(Data.storeID))
                {
                    Enable();
                }
            }
        }
    }

    public void SetCharacter()
    {
        SetCharacter(Data);
    }

    public void SetCharacter(string characterName)
    {
        SetCharacter(CharacterManager.GetCharacter(characterName));
    }

    public void SetCharacter(CharacterManager.CharacterData data, Material disabledMaterial = null)
    {
        Data = data;

        // update material status
        if (isPlayer)
        {
            // This writes to the shared material, so every renderer using that material asset gets
            // the texture.
            renderer.sharedMaterial.mainTexture = Data.texture;
        }
        else
        {
            if (disabledMaterial)
            {
                // The current material is saved so that Enable can restore it after the disabled
                // look.
                enabledMaterial = renderer.material;
                renderer.material = disabledMaterial;
            }
            renderer.material.mainTexture = Data.texture;
        }

        meshFilter.mesh = Data.mesh;

        if (pfx)
        {
            SwitchTrailPfx(true);
			
			// There's no way to set the size of a pool by default.
			PoolableObject p = Data.bouncePFX.GetComponent<PoolableObject>();
			if(!p) {
				// No component, add by hand
				p = Data.bouncePFX.AddComponent<PoolableObject>();
			}
			
			// Setting preload equal to the maximum makes Preload fill the bounce pool with 20
			// instances.
			p.maxPoolSize = BOUNCE_POOL_SIZE;
			p.preloadCount = BOUNCE_POOL_SIZE;
			
			// Now pre-load
			ObjectPoolController.Preload(Data.bouncePFX);
        }
    }

    public void Enable()
    {
        
        if (enabledMaterial)
        {
            renderer.material = enabledMaterial;
        }
        renderer.material.mainTexture = Data.texture;
    }

    public void SwitchTrailPfx(bool on)
    {
        if (pfxInstance)
        {
            // At most one trail instance is held, so any previous one is destroyed first.
            Destroy(pfxInstance);
        }
        if (on)
        {
			// Make sure the trail pfx has a poolable component so its pool size can be set
			PoolableObject p = Data.trailPFX.GetComponent<PoolableObject>();
			if(!p) {
				p = Data.trailPFX.AddComponent<PoolableObject>();
			}
			
			// Note: Don't preload, we only need 1 instance
			// and it gets reused anyway.
			p.maxPoolSize = TRAIL_POOL_SIZE;
			p.preloadCount = TRAIL_POOL_SIZE;
			
            pfxInstance = ObjectPoolController.Instantiate(Data.trailPFX, transform.position, transform.rotation);
            pfxInstance.transform.parent = transform;
            pfxInstance.transform.localPosition = Vector3.zero;
            pfxInstance.transform.localScale = Vector3.one;
        }
    }


}
