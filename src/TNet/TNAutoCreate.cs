/*
 * Reads and writes count-prefixed object arrays through Serialization. Reads hand back buffers
 * cached by length, so a later read or combine of the same length overwrites an earlier result. A
 * component waits until channel joining finishes, then picks a tint from how many players in the
 * channel have lower ids than the local player. It logs the tint and destroys its own game object.
 * A static creation method places a prefab instance and tints its "Sphere" child and its own
 * renderer.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
namespace TNet
{
	public static class BinaryExtensions
    {
        /// <summary>
        /// There should always be very few Temporary variables,
        /// because they are accessed through "deserialize" stack from ReadFromStream(RFC).
        /// If necesary, the values must be copied.
        /// </summary>
        private static Dictionary<byte, object[]> mTemp = new Dictionary<byte, object[]>();

        /// <summary>
        /// Counts up to 255 reuse one array per length, for example two calls with count 3 return
        /// the same array. Larger counts get a new array each time.
        /// </summary>
        private static object[] GetTempBuffer(int count)
        {
            if (count > byte.MaxValue) return new object[count];

            object[] objs;
            if (!mTemp.TryGetValue((byte)count, out objs) || objs.Length != count)
            {
                objs = new object[count];
                mTemp[(byte)count] = objs;
            }
            return objs;
        }

        private static int ReadCount(BinaryReader reader)
        {
            int count = Serialization.ReadInt(reader);
            // int.MaxValue is refused because the overload taking an extra object adds 1 to the
            // count, which would overflow.
            if (count < 0 || count == int.MaxValue)
                throw new InvalidDataException("Invalid array length: " + count);
            Stream s = reader.BaseStream;
            // On seekable streams, a count larger than the bytes remaining is rejected before any
            // buffer is taken. Non-seekable streams skip this check.
            if (s.CanSeek && count > s.Length - s.Position)
                throw new InvalidDataException("Array length exceeds available data: " + count);
            return count;
        }

        public static void WriteArray(this BinaryWriter bw, params object[] objs)
        {
            Serialization.WriteInt(bw, objs.Length);
            if (objs.Length == 0) return;
            for (int i = 0, imax = objs.Length; i < imax; ++i)
                Serialization.WriteObject(bw, objs[i]);
        }

        public static object[] ReadArray(this BinaryReader reader)
        {
            int count = ReadCount(reader);
            // A zero count comes back as null, not as an empty array.
            if (count == 0) return null;

            object[] objs = GetTempBuffer(count);
            for (int i = 0; i < count; ++i)
                objs[i] = Serialization.ReadObject(reader);
            return objs;
        }

        public static object[] ReadArray(this BinaryReader reader, object obj)
        {
            // Slot 0 holds obj and the read elements follow it. A stored count of 0 yields a
            // one-element array holding only obj.
            int count = ReadCount(reader) + 1;
            object[] objs = GetTempBuffer(count);
            objs[0] = obj;

            for (int i = 1; i < count; ++i)
                objs[i] = Serialization.ReadObject(reader);
            return objs;
        }

        public static object[] CombineArrays(object obj, params object[] objs)
        {
            int len = objs.Length;
            // The result is a cached buffer, so callers must copy it if they keep it past the next
            // call of the same length.
            object[] temp = GetTempBuffer(len + 1);
            temp[0] = obj;
            for (int i = 0; i < len; ++i)
                temp[i + 1] = objs[i];
            return temp;
        }
    }

    public class TNAutoCreate : MonoBehaviour
    {
        public int  channelID = 0;
        public string prefabPath;
        public bool persistent = false;

        IEnumerator Start()
        {
            // Yields one frame at a time until the join completes.
            while (TNManager.isJoiningChannel)
                yield return null;

            // Values below 1 fall back to the last joined channel.
            if(channelID<1)
                channelID = TNManager.lastChannelID;
            
            Debug.Log("channelID:"+channelID);
            
            int helperIndex = 0;
            // The index counts players with lower ids. For example, ids 3, 7 and 9 with a local id
            // of 8 give 2, which selects yellow.
            foreach(Player other in TNManager.GetPlayers(channelID)){
                if (other.id < TNManager.player.id)
                    helperIndex ++;
            }
            
            // Indices 4 and up wrap to 0, so a fifth player shares white with the first.
            if (helperIndex >= 4)
                helperIndex = 0;
            
            /*
                white
                red
                yellow
                purple
            */
            Color c = new Color(1f,1f,1f,0.5f);
            switch(helperIndex)
            {
                case 0:
                    c = new Color(1f,1f,1f,0.25f);
                    break;
                
                case 1:
                    c = new Color(1f,0.5f,.5f,0.25f);
                    break;
                    
                case 2:
                    c = new Color(1f,1f,0f,0.25f);
                    break;
                case 3:
                    c = new Color(0.7f,0.1f,0.7f,0.25f);
                    break;
                    
                default:
                    c = new Color(1f,1f,1f,0.25f);
                    break;
            }
            
            
            
            Debug.Log("Trying to create Colored ball:"+c.ToString());
            // The colour is only logged before the object removes itself.
            Destroy(gameObject);
        }
	
	
	/// <summary>
	/// Returns null, with a warning, when the prefab is missing or instantiation yields nothing.
	/// </summary>
	[RCC]
	private static GameObject CreateAtPosition(GameObject prefab, Vector3 pos, Quaternion rot, Color c, string nick, string pimg)
	{
		if(!prefab) {
			Debug.LogWarning("Failed to CreateAtPosition:prefab is null!");
			return null;
		}
		GameObject go = UnityTools.Instantiate(prefab);
		if(!go) {
			Debug.LogWarning("Failed to CreateAtPosition:prefab.Instantiate() returns NULL!!");
			return null;
		}
		Transform t = go.transform;
		t.position = pos;
		t.rotation = rot;
        
        var targetTrans = t.Find("Sphere");
        
        if(null != targetTrans)
		{
            Debug.Log("Found Sphere----");
			targetTrans.gameObject.GetComponent<Renderer>().material.SetColor("_Color", c);
		}
		else{
            Debug.Log("Failed to Find Sphere");
        }
		
		// The root's own renderer is tinted as well as the child's. A warning is logged when the
		// root has no renderer, but the object is still returned.
		if(go.GetComponent<Renderer>())
		{
			go.GetComponent<Renderer>().material.SetColor("_Color", c);
		}
		else
		{
			Debug.LogWarning("Failed to CreateAtPosition: go.GetComponent<Renderer>()");
		}
		return go;
	}
	}
}
