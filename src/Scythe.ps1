# Scythe.exe runs this from its folder, with that folder in $ScytheAppRoot.
Write-Host "Scythe is running from $ScytheAppRoot"
