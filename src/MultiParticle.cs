/*
 * Makes several legacy ParticleEmitters act as one. Each property reads from the first client's
 * emitter and writes the same value to every client's emitter, through reflection by property
 * name. emit and ClearParticles likewise call a method by name on each emitter. Awake copies the
 * first emitter's emission, size and energy settings onto all clients, so they start out matched.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Common/MultiParticle")]
public class MultiParticle : MonoBehaviour {
	/// <summary>
	/// Every getter and Awake read index 0, so the array needs at least one Transform that carries
	/// an emitter.
	/// </summary>
	public Transform[] clients=new Transform[1];
	
	public float minEmission
	{
		get { return clients[0].particleEmitter.minEmission; }
		set
		{
			SetPropOnAllEmitters("minEmission", value);
		}
	}
	
	public float maxEmission
	{
		get { return clients[0].particleEmitter.maxEmission; }
		set
		{
			SetPropOnAllEmitters("maxEmission", value);
		}
	}
	
	public float minSize
	{
		get { return clients[0].particleEmitter.minSize; }
		set
		{
			SetPropOnAllEmitters("minSize", value);
		}
	}
	
	public float maxSize
	{
		get { return clients[0].particleEmitter.maxSize; }
		set
		{
			SetPropOnAllEmitters("maxSize", value);
		}
	}

    public float minEnergy
    {
        get { return clients[0].particleEmitter.minEnergy; }
        set
        {
            SetPropOnAllEmitters("minEnergy", value);
        }
    }

    public float maxEnergy
    {
        get { return clients[0].particleEmitter.maxEnergy; }
        set
        {
            SetPropOnAllEmitters("maxEnergy", value);
        }
    }

    public float angularVelocity
    {
        get { return clients[0].particleEmitter.angularVelocity; }
        set
        {
            SetPropOnAllEmitters("angularVelocity", value);
        }
    }

    public float rndAngularVelocity
    {
        get { return clients[0].particleEmitter.rndAngularVelocity; }
        set
        {
            SetPropOnAllEmitters("rndAngularVelocity", value);
        }
    }
	
	#region main unity functions	
	void Awake () {
		minEmission = clients[0].particleEmitter.minEmission;
		maxEmission = clients[0].particleEmitter.maxEmission;
		minSize = clients[0].particleEmitter.minSize;
		maxSize = clients[0].particleEmitter.maxSize;
        minEnergy = clients[0].particleEmitter.minEnergy;
        maxEnergy = clients[0].particleEmitter.maxEnergy;
	}
	#endregion
	
	#region control functions
	public void emit()
	{
		CallMethodOnAllEmitters("Emit");
	}

	public void ClearParticles()
	{
		CallMethodOnAllEmitters("ClearParticles");
	}
	#endregion
	
	#region master-control reflection
	/// <summary>
	/// Looks up a public method by its exact, case-sensitive name and the types of args on each
	/// emitter's runtime type, so of an overloaded method the one that takes args is invoked. args
	/// stays null for a parameterless call.
	/// </summary>
	void CallMethodOnAllEmitters(string methodName, object[] args = null)
	{
        foreach (var t in clients)
        {
            ParticleEmitter e = t.particleEmitter;
            e.GetType().GetMethod(methodName, System.Type.GetTypeArray(args ?? new object[0])).Invoke(e, args);
        }
	}
	
	void SetPropOnAllEmitters(string propName, object value)
	{
        foreach (var t in clients)
        {
            ParticleEmitter e = t.particleEmitter;
            // The third SetValue argument is the index list, which is null because these
            // properties take no index. The float arrives boxed as object.
            e.GetType().GetProperty(propName).SetValue(e, value, null);
        }
	}
	#endregion
}
