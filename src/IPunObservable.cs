using UnityEngine;

/// <summary>
/// Defines the OnPhotonSerializeView method to make it easy to implement correctly for observable scripts.
/// </summary>
public interface IPunObservable
{
    /// <summary>
    /// (Con/De)serializes this instance of a MonoBehaviour.
    /// </summary>
    /// <remarks>
    /// This method will be called on scripts that are assigned as Observed component of a PhotonView.<br/>
    /// PhotonNetwork.sendRate affects how often this method gets called.<br/>
    /// 
    /// <br/>
    /// Implement OnPhotonSerializeView as part of a IPunObservable.<br/>
    /// If the PhotonView's ObservableSearch is set to Automatic, Unity will look for a IPunObservable (on the GO).<br/>
    /// 
    /// \ingroup publicApi
    /// </remarks>
    /// <example>
    /// <code>
    /// <![CDATA[
    /// void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    /// {
    ///     if (stream.isWriting) 
    ///     {
    ///         // We own this player: send the others our data
    ///         stream.SendNext(this.health);
    ///         stream.SendNext(this.life);
    ///         stream.SendNext(this.attakPower);
    ///     }
    ///     else 
    ///     {
    ///         // Network player, receive data
    ///         this.health = (float))stream.ReceiveNext();
    ///         this.life = (int))stream.ReceiveNext();
    ///         this.attakPower = (float))stream.ReceiveNext();
    ///     }
    /// }
    /// ]]>
    /// </code>
    /// </example>
    /// <seealso cref="PhotonStream"/>
    /// <seealso cref="PhotonView"/>
    /// <seealso cref="MonoBehaviour"/>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
