/*
 * Plain models for Facebook users, friends and activities, plus a friend list type.
 * FacebookBaseUser holds the shared id, name and profile texture. FacebookFriendList extends List
 * with an Add overload that builds a friend from raw fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacebookActivity {
    public string Id {
        get;
        set;
    }
}

public class FacebookUser : FacebookBaseUser {
    public string FirstName {
        get;
        set;
    }

    public string LastName {
        get;
        set;
    }

    public string Username {
        get;
        set;
    }

    public string Gender {
        get;
        set;
    }

    public string Email {
        get;
        set;
    }

    public int Timezone {
        get;
        set;
    }

    public string Locale {
        get;
        set;
    }
}

public class FacebookFriend : FacebookBaseUser {
    public bool Installed {
        get;
        set;
    }
}

public class FacebookBaseUser {
    public FBPicLoadStatus loadPicStatus;
    public string Id {
        get;
        set;
    }

    public string Name {
        get;
        set;
    }

    public Texture Pic {
        get;
        set;
    }

    public GameObject GetPictureGameObject() {
        int FBProfileSize = GameConfig.inst.FacebookProfileSize;
        // Makes a sprite from Pic with a square Rect of GameConfig's profile size starting at 0,0.
        GameObject fbPic = tk2dSprite.CreateFromTexture (Pic, tk2dSpriteCollectionSize.ForTk2dCamera (), new Rect (0, 0, FBProfileSize, FBProfileSize), Vector2.zero);
        fbPic.name = "image";

        return fbPic;
    }
}

public class FacebookFriendList : List<FacebookFriend> {
    public void Add(string id, string name, bool installed){
		FacebookFriend f = new FacebookFriend{
			Id = id,
			Name = name,
			Installed = installed
		};
		this.Add(f);
	}
	
    public List<FacebookFriend> GetFacebookFriendsList() {
        return this;
    }

    /// <summary>
    /// new hides List.Clear and only forwards to it; a call made through a
    /// List&lt;FacebookFriend&gt; reference goes straight to the base.
    /// </summary>
    public new void Clear() {
        base.Clear();
    }

    /// <summary>
    /// Method form of the Count property, which it hides by name; it returns the same number.
    /// </summary>
    public int Count() {
        return base.Count;
    }
}
